/*
 * Runs a debug scene that lists up to 50 .txt logs from DebugUtility.OutputPath, highest name
 * first, and shows one of them in an IMGUI scroll view. _OnStart builds the list and loads the
 * first entry. OnGUI draws a back button, the list and the selected text every frame. _read_log
 * loads a file and clips long lines and long bodies before they are drawn.
 */
using Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class LogViewer : SceneBase
{
	public GUISkin m_skin;
	private string log_dir;
	private List<string> log_list;
	private string select_log;
	private string log_text;
	private Vector2 scroll_pos;
	private Vector2 text_scroll_pos;
	private bool bDone = false;
	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void _OnStart()
	{
		log_dir = DebugUtility.OutputPath;
		log_list = new List<string>();

		if (log_dir != null && Directory.Exists(log_dir)) {
			// Only .txt files in the output folder are listed; a missing folder lists nothing.
			log_list.AddRange(Directory.GetFiles(log_dir, "*.txt"));
			for (int i = 0; i < log_list.Count; i++) {
				// Each full path is reduced to its file name by removing the folder string and any
				// backslashes. _read_log rebuilds the path with "/".
				log_list[i] = log_list[i].Replace(log_dir, string.Empty).Replace("\\", string.Empty);
			}
			// The names are sorted and then reversed, so they end up in descending order and the
			// 50 kept are the ones that sort last.
			log_list.Sort();
			log_list.Reverse();
		}

		int SHOW_MAX_COUNT = 50; 	// 50件まで表示する
		if (log_list.Count > SHOW_MAX_COUNT) {		// 50件を越えたら
			log_list.RemoveRange(SHOW_MAX_COUNT, log_list.Count - SHOW_MAX_COUNT);
		}

		if (log_list.Count > 0) {
			_read_log(0);
		}
	}
	void OnGUI()
	{
		GUILayoutOption large_width = GUILayout.Width(400);
		GUILayoutOption normal_height = GUILayout.Height(50);

		if (GUILayout.Button("戻る", GUILayout.Width(200), GUILayout.Height(200))) {
			SceneManager.LoadScene("SceneTest132SceneSelect");
		} else {

			// The skin is built only once, inside OnGUI, because GUI.skin can only be read there.
			// The copy widens both scrollbar parts to 50, and the old skin is restored at the end.
			if(!bDone)
			{
				bDone = true;
				#region
				m_skin = Instantiate(GUI.skin);
				m_skin.verticalScrollbar = new GUIStyle(GUI.skin.verticalScrollbar);
				m_skin.verticalScrollbar.fixedWidth = 50.0f;
				m_skin.verticalScrollbarThumb = new GUIStyle(GUI.skin.verticalScrollbarThumb);
				m_skin.verticalScrollbarThumb.fixedWidth = 50.0f;
				#endregion
			}

			GUISkin oldSkin = GUI.skin;
			GUI.skin = m_skin;
			// ログ選択
			GUILayout.BeginArea(new Rect(200, 0, 480, 200));
			scroll_pos = GUILayout.BeginScrollView(scroll_pos);
			GUILayout.BeginVertical();
			for (int i = 0; i < log_list.Count; i++) {
				string key = log_list[i];
				// The selected entry is prefixed with "■■■".
				if (key == select_log) {
					key = "■■■" + key;
				}

				if (GUILayout.Button(key, normal_height, large_width)) {
					_read_log(i);
				}
			}
			GUILayout.EndVertical();
			GUILayout.EndScrollView();
			GUILayout.EndArea();

			if (select_log != null) {
				// ログ表示
				GUILayout.BeginArea(new Rect(0, 200, Screen.width, Screen.height - 200));
				text_scroll_pos = GUILayout.BeginScrollView(text_scroll_pos);
				GUILayout.Label(log_text);
				GUILayout.EndScrollView();
				GUILayout.EndArea();
			}
			GUI.skin = oldSkin;
		}
	}
	/// <summary>
	/// ログ読込.
	/// </summary>
	/// <param name="i_index">ログ選択</param>
	private void _read_log(int i_index)
	{
        // Lines are capped at 500 characters and the whole text at 15000.
        const int MAX_ELEMENT_LENGTH = 500;
		const int MAX_BODY_LENGTH = 15000;
        string[] lines;
        List<string> list;

        this.select_log = this.log_list[i_index];
		// Carriage returns become line breaks, and the doubled breaks of "\r\n" become one.
		this.log_text = File.ReadAllText(this.log_dir + "/" + this.select_log, Encoding.GetEncoding("UTF-8"))
			.Replace("\r", "\n")
			.Replace("\n\n", "\n");

        // １要素あたりの要素数制限
        lines = log_text.Split('\n');
        list  = new List<string>(lines);

        for (int j = 0; j < list.Count; j++) {
            if (list[j].Length > MAX_ELEMENT_LENGTH) {
                // A capped line keeps its first 500 characters plus " ...".
                list[j] = list[j].Substring(0, MAX_ELEMENT_LENGTH) + " ...";
            }
        }
        // The list still has the same count as the array, so CopyTo writes back in place before
        // the lines are joined again.
        list.CopyTo(lines);
        log_text = string.Join("\n", lines);

        // ログ全体の文字数制限
        int control_index = this.log_text.Length - MAX_BODY_LENGTH;

        if (control_index > 0) {
			this.log_text = this.log_text.Substring(control_index);

			// 行頭から表示
			this.log_text = this.log_text.Substring(this.log_text.IndexOf('\n'));

			// 何文字ほど削ったか先頭にメッセージ表示
			this.log_text = control_index.ToString("#,0") + "文字ほど省略..." + this.log_text;
		}
	}
}
