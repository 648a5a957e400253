/*
 * Builds a menu of scene-change buttons, one for each name in sceneList, under the UI Root object,
 * and quits on Escape. Each button is placed by its index, labelled with its scene name and bound
 * by name to _onClick, which changes to that scene. _OnStart also passes a string through UTF-8
 * bytes and back and shows the result on BtnTextLabel.
 */
using UnityEngine;
using Game;
using System.Text;

namespace Test132
{
	public class SceneSelect : SceneBase
	{
		/// <summary>
		/// ボタンプレファブ
		/// </summary>
		public GameObject buttonPrefab = null;
		
		/// <summary>
		/// ボタンのサイズ.
		/// </summary>
		private const float btnW = 256.0f;
		
		/// <summary>
		/// ボタンのサイズ.
		/// </summary>
		private const float btnH = 64.0f;
		
		/// <summary>
		/// ボタン同士の間隔.
		/// </summary>
		private const float btnMgn = 8.0f;
		
		
		/// <summary>
		/// 確認したいシーン名.
		/// </summary>
		public string[] sceneList = new string[]
		{
			"SceneTest132Work",
		};
		
		
		protected override void _OnStart()
		{
			GameObject uiRoot = GameObject.Find( "UI Root" );
			
			int cnt = 0;
			
			foreach( string scene in sceneList ){
				// cnt++ passes 0 to the first button and then counts up, so the buttons stack in
				// list order.
				_AddSceneButton( uiRoot, scene, cnt++ );
			}
			
			//############################################################
			// Test System.Text
			//############################################################
			byte[] srcData1 = Encoding.UTF8.GetBytes("￥100回す");
			GameObject.Find("BtnTextLabel").GetComponent<UILabel>().text = Encoding.UTF8.GetString(srcData1);
		}


		protected override void _OnUpdate()
		{
			// アンドロイド戻るボタン
			if( Input.GetKey(KeyCode.Escape) )
			{
	            // アプリケーション終了処理
	            Application.Quit();
	            return;
	        }
		}
		
		
		/// <summary>
		/// シーン遷移ボタンを1つ追加する.
		/// </summary>
		/// <param name="parentObject"></param>
		/// <param name="sceneName"></param>
		/// <param name="index"></param>
		private void _AddSceneButton( GameObject parentObject, string sceneName, int index )
		{
			GameObject gameObj = NGUITools.AddChild( parentObject, buttonPrefab );
			
			// The position goes through a Vector2, so writing it back sets local z to 0.
			Vector2 pos = gameObj.transform.localPosition;
			// The buttons step down 120 from y 480: index 0 sits at 480, index 1 at 360 and index
			// 2 at 240.
			pos.y = 480 - (index * 120 );
			gameObj.transform.localPosition = pos;
			
			GameObject labelObj = gameObj.transform.FindChild( "Label" ).gameObject;
			UILabel label = labelObj.GetComponent<UILabel>();
			label.text = sceneName;
			
			UIButton button = gameObj.GetComponent<UIButton>();
			
			EventDelegate ed = new EventDelegate( this, "_onClick" );
			// The delegate resolves _onClick by name, with parameter 0 holding this button's scene
			// name.
			ed.parameters[0].value = sceneName;
			button.onClick.Add( ed );
		}
		
		
		private void _onClick( string sceneName )
		{
			GO.ChangeScene(sceneName);
		}
	}
}
