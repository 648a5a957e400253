/*
 * Draws the shared DebugUtility log text in a scrollable box over the lower part of the screen. It
 * has a button to clear the log and a corner button that changes scene through the GlobalObjects
 * singleton. The wider scrollbar skin is built once, on the first frame that is drawn. The view
 * jumps to the bottom whenever the log text differs from the text seen on the previous frame.
 */
using UnityEngine;

/// <summary>
/// ログ表示
/// </summary>
public class DispLog : MonoBehaviour {


	public bool show = true;
	public bool showInEditor = false;

	
	// 「Log」ボタンが押されているか
	private bool  m_bDone = false;

	private GUISkin m_skin;// スキンを分ける

	/// <summary>
	/// ログ情報を表示
	/// </summary>
	/// <remarks>
	/// 日本語・改行キャラ・スクロールバーが見やすいようにスキンを作成して使用します。
	/// </remarks>
	public void OnGUI() {
		// Nothing is drawn when show is off, and nothing is drawn outside play mode unless
		// showInEditor is set.
		if(!show || ((!Application.isPlaying)&&(!showInEditor))) {
			return;
		}

		if( !m_bDone ){
			m_bDone = true;
			m_skin = Instantiate(GUI.skin);
			m_skin.verticalScrollbar = new GUIStyle(GUI.skin.verticalScrollbar);
			m_skin.verticalScrollbar.fixedWidth = 50;
			m_skin.verticalScrollbarThumb = new GUIStyle(GUI.skin.verticalScrollbarThumb);
			m_skin.verticalScrollbarThumb.fixedWidth = 50;
		}

		// This returns before the skin swap, so the caller's skin is never replaced on this path.
		if(GUI.Button(new Rect(8,8,48,64),"▼")) {
			SingletonMonoBehaviour<Game.GlobalObjects>.Instance.ChangeScene("SceneTest132ItemList");
			return;
		}
		GUISkin tmp = GUI.skin;
		GUI.skin = m_skin;

		// The box starts 600 pixels from the top and fills the rest of the screen height.
		Rect r = new Rect(0,600,Screen.width,Screen.height - 600);
		GUI.Box(r, string.Empty);
		GUILayout.BeginArea(r);
		m_vpos = GUILayout.BeginScrollView(m_vpos);
		GUILayout.Label(DebugUtility.GetLog());
		GUILayout.EndScrollView();
		if(GUILayout.Button("クリア", GUILayout.Height(50))) {
			DebugUtility.ClearLog();
			// The cleared log is treated as already seen, so clearing does not trigger the jump to
			// the bottom.
			m_oldLog = string.Empty;
		}

		GUILayout.EndArea();

		// 前回と違ったら、一番下までスクロール
		if(m_oldLog != DebugUtility.GetLog()) {
			m_oldLog = DebugUtility.GetLog();
			// An infinite offset asks the scroll view for its largest position, which moves it to
			// the bottom.
			m_vpos.y = float.PositiveInfinity;
		}

		// Puts back the skin that was active on entry, so other OnGUI code still draws with it.
		GUI.skin = tmp;
	}

	/// <summary>
	/// 画面をスクロールするための座標
	/// </summary>
	private Vector2 m_vpos;

	/// <summary>
	/// 前回の送りと違うかを調べる
	/// </summary>
	private string m_oldLog;

}
