/*
 * Collects debug log text in the Unity console and in an in-memory buffer that an on-screen viewer
 * reads through GetLog, and can append messages to a daily text file under the app's persistent
 * data folder. Log and LogError put a timestamp in front of each message and pass it to
 * PrintViewLog, which trims it and appends it to the shared buffer. ClearLog empties that buffer.
 * Calls to Log, LogError and PrintLog are removed at compile time unless the DEBUG_LOG symbol is
 * defined.
 */
using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// デバッグ用ユーティリティ
/// </summary>
public static class DebugUtility {
	
	public const bool IsOutput = true;

	#region ログ処理
	/// <summary>
	/// 画面出力用データ
	/// </summary>
	private static string m_Log;

	/// <summary>
	/// 画面出力用データ取得
	/// </summary>
	public static string GetLog() {
		// Returns null until the first message is added or ClearLog runs, because the static
		// buffer starts unassigned.
		return m_Log;
	}

	/// <summary>
	/// ログ出力（ビルドデバッグ可能の場合のみ）
	/// </summary>
	/// <param name="i_message"></param>
	[Conditional("DEBUG_LOG")]
	public static void Log(string i_message) {
		string message = DateString + " -> " + i_message;
        UnityEngine.Debug.Log(message);
		PrintViewLog(message);
	}
	
	[Conditional("DEBUG_LOG")]
	public static void LogError(string i_message) {
		string message = DateString + " -> " + i_message;
        UnityEngine.Debug.LogError(message);
		PrintViewLog(message);
	}

	public static void ClearLog() {
		m_Log = string.Empty;
	}
	
	/// <summary>
	/// ログ出力（ファイル）
	/// </summary>
	/// <param name="i_message"></param>
	[Conditional("DEBUG_LOG")]
	public static void PrintLog(string i_message){

		string path = OutputPath;
		if(!System.IO.Directory.Exists(path)){
			System.IO.Directory.CreateDirectory(path);
		}
		// The file name holds the local date, so each day's messages go to a separate file.
		path += "Log" + System.DateTime.Now.ToString("yyyyMMdd") + ".txt";
		// The writer opens in append mode, so earlier lines in the same day's file are kept.
		using (StreamWriter writer = new StreamWriter(path, true, System.Text.Encoding.UTF8)) {
			writer.WriteLine(i_message);
		}
	}

	/// <summary>
	/// 画面出力ログ
	/// </summary>
	/// <param name="i_message"></param>
	public static void PrintViewLog(string i_message){
		// A message longer than 500 characters keeps its first 500 characters and ends with "
		// ...", so one call adds at most 504 characters plus a newline.
		int lineCount = 500;// 1行500文字にしている。
		if( i_message.Length > lineCount){
			i_message = i_message.Substring(0,lineCount) + " ...";
		}
		m_Log += Environment.NewLine + i_message;
		// Keeps the buffer near 15000 characters. If the buffer reaches 15200 characters,
		// startIndex is 200, so the first 200 characters are cut. Everything up to and including
		// the next newline is then dropped, so the buffer starts at a whole line.
		int startIndex = m_Log.Length - 15000;
		if( startIndex > 0 ){
			m_Log = m_Log.Substring(startIndex);
			m_Log = m_Log.Substring(m_Log.IndexOf(Environment.NewLine) + Environment.NewLine.Length);
		}
	}
	#endregion
	


	/// <summary>
	/// アサーション
	/// </summary>
	public static void Assert(bool i_condition) {
		if(!i_condition) {
		}
	}

	/// <summary>
	/// アサーション
	/// </summary>
	public static void Assert(bool i_condition, string i_message) {
		if(!i_condition) {
		}
	}

	/// <summary>
	/// アサーション
	/// </summary>
	/// <remarks>
	/// 時間がかかる文字列変換を行う場合はこちら
	/// </remarks>
	public static void Assert(bool i_condition, Func<string> i_getMessage) {
		if(!i_condition) {
			string message = i_getMessage();
		}	
	}

	private static string DateString {
		get {
			// Local time to the second, for example in the form 2000/01/31 13:05:09.
			return System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
		}
	}

	public static string OutputPath {
		get {
			return UnityEngine.Application.persistentDataPath + "/AppData/";
		}
	}

	
	public static void CaptureScreenshot() {
		// The file name uses local time to the second, so two captures within the same second get
		// the same name.
		UnityEngine.Application.CaptureScreenshot( System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_ScreenShot.png" );
	}

}
