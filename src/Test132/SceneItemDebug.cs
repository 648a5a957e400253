/*
 * An immediate-mode debug screen with three pages: a list of every unit in the master, an info
 * page with the chosen unit's save counts, and a page that moves the game clock forward. On every
 * pass, OnGUI draws a return button and a framed area, then hands off to the page named by
 * m_dispMode. Buttons only change the mode or the fields, so the new page first draws on a later
 * OnGUI pass. _OnStart hides the log and memory displays, and the return button shows them again
 * before changing to SceneStart.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

namespace Test132
{
	public class SceneItemDebug : SceneBase
	{
		
		//----------
		public GUISkin customSkin;
		
		
		//----------
        enum DispMode
		{
            List,
            Info,
            Time
		}

        /// <summary>
        /// Starts as List, the enum's first value, because the field is not set before the first
        /// OnGUI.
        /// </summary>
        private DispMode m_dispMode;
        private DispLog m_dispLog;
        private AllocMem m_allocMem;
		/// <summary>
		/// The list page's scroll offset, kept across passes so the list does not jump back to the
		/// top.
		/// </summary>
		private Vector2 m_vPos = Vector2.zero;

        private int m_addSecond = 0;
        /// <summary>
        /// The unit id picked on the list page; it stays empty until a pick, and the info page then
        /// shows only its back button.
        /// </summary>
        private string m_infoItemKey = string.Empty;

        //----------
        protected override void _OnStart()
        {
            base._OnStart();

            GameObject logObj = GameObject.Find("DispLog");
            if( logObj != null )
            {
                m_dispLog = logObj.GetComponent<DispLog>();
                m_dispLog.show = false;
            }

            GameObject memObj = GameObject.Find("AllocMem");
            if( memObj != null )
            {
                m_allocMem = memObj.GetComponent<AllocMem>();
                m_allocMem.show = false;
            }
        }


		public void OnGUI()
		{
			// The skin is swapped for this method and the old one put back at the end, so other
			// OnGUI code keeps its own skin.
			GUISkin oldSkin = GUI.skin;
			GUI.skin = customSkin;
			
			// 「牧場に戻る」
            if (GUI.Button(new Rect(Screen.width - 128, 8, 128, 64), "牧場に戻る" ) )
			{
                if (m_dispLog != null) { m_dispLog.show = true; }
                if (m_allocMem != null) { m_allocMem.show = true; }
                GO.ChangeScene("SceneStart");
                // Stops drawing the rest of this pass once the scene change has been requested.
                return;
			}
			
			// 背景
			Rect areaRect = new Rect(0, 64, Screen.width, Screen.height - 64);
			GUI.Box(areaRect, string.Empty);
			GUILayout.BeginArea(areaRect);

            switch (m_dispMode)
            {
            case DispMode.List:
                _GUIDrawItemList();
                break;
            case DispMode.Info:
                _GUIDrawItemInfo();
                break;
            case DispMode.Time:
                _GUIDrawTimeSetting();
                break;
            }

			GUILayout.EndArea();

			GUI.skin = oldSkin;
		}

        private void _GUIDrawItemList()
        {
            if( GUILayout.Button( "時間を経過させる" ) )
            {
                m_dispMode = DispMode.Time;
                // Returns so this pass draws nothing more of the list once the mode has switched.
                return;
            }

            m_vPos = GUILayout.BeginScrollView( m_vPos, false, true );
            _GUIDrawItem();
            GUILayout.EndScrollView();
        }


		private void _GUIDrawItem()
		{
			UnitMaster masterUnit = GlobalObjects.Instance.UM;

			// Foreach lists every unit, not only Animals; a click stores the id and switches to
			// the info page.
			masterUnit.Foreach( (_i, _m) =>
			{
				if( GUILayout.Button( _m.name ) )
				{
                    m_dispMode = DispMode.Info;
                    m_infoItemKey = _m.unitId;
				}
			} );
		}


        private void _GUIDrawItemInfo()
        {
            if( GUILayout.Button( "戻る" ) )
            {
                m_dispMode = DispMode.List;
                return;
            }

            // Keeps the lookup below from running when the info page opens without a picked unit.
            if (m_infoItemKey.Length == 0)
            {
                return;
            }

            AssetUnitMaster.Data masterUnit = GlobalObjects.Instance.UM.GetData( m_infoItemKey );

            GUILayout.Label( "◆『" + masterUnit.name + "』情報" );

            SaveData.UserUnitInfo info = GlobalObjects.Instance.UD.GetUnitInfo( m_infoItemKey );
            if( info.have == true ){
                // The unlocked flag only adds a note to the owned line; the counts below show
                // whenever the unit is owned.
                string unlock = ( info.unlocked == false ) ? "" : "(アンロックで解放した)";
                GUILayout.Label( "所持中" + unlock );

                GUILayout.Label( "現在の配置数　　:" + info.aliveCount + "匹");
                GUILayout.Label( "累計配置数　　　:" + info.lib.allCounts + "匹");
                GUILayout.Label( "肉にした数　　　:" + info.lib.meatCounts + "匹");
                GUILayout.Label( "空腹で死なせた数:" + info.lib.deathCounts + "匹");

                if( info.aliveCount > 0 ) {
                    GUILayout.Label( "次の増殖時刻 : " + GameUtility.unixTimeToDateTimeString( info.nextUpTime ) );
                }
            }else{
                GUILayout.Label( "所持していません" );
            }
        }


        private void _GUIDrawTimeSetting()
        {
            if( GUILayout.Button( "戻る" ) )
            {
                m_dispMode = DispMode.List;
                return;
            }

            long first = GO.UD.data.game.firstTime;
            long last = GO.UD.data.game.playTime;
            long now = GameUtility.getNowUT();

            GUILayout.Label( "プレイ開始日時 : " + GameUtility.unixTimeToDateTimeString(first) );
            GUILayout.Label( "最終保存日時   : " + GameUtility.unixTimeToDateTimeString(last) );
            GUILayout.Label( "現時刻         : " + GameUtility.unixTimeToDateTimeString(now) );

            GUILayout.Space(20);

            GUILayout.Label( "加算する秒数" );
            GUILayout.Label( "    + " + m_addSecond.ToString() + "秒" );
            GUILayout.BeginHorizontal();
            if( GUILayout.Button( "-10" ) ) {
                // Decrements stop at zero instead of going negative: from 60, pressing -100 gives
                // 0 and pressing -10 gives 50.
                m_addSecond = ( m_addSecond < 10 ) ? 0 : m_addSecond - 10;
            }
            if( GUILayout.Button( "-100" ) ) {
                m_addSecond = ( m_addSecond < 100 ) ? 0 : m_addSecond - 100;
            }
            if( GUILayout.Button( "-1000" ) ) {
                m_addSecond = ( m_addSecond < 1000 ) ? 0 : m_addSecond - 1000;
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            // Increments have no upper limit, and the value is an int.
            if( GUILayout.Button( "+10" ) ) {
                m_addSecond += 10;
            }
            if( GUILayout.Button( "+100" ) ) {
                m_addSecond += 100;
            }
            if( GUILayout.Button( "+1000" ) ) {
                m_addSecond += 1000;
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            if( GUILayout.Button("Clear" ) ) {
                m_addSecond = 0;
            }
            // "決定" does nothing when the value is 0. When it fires the game's clock moves on by the
            // value, which is cleared, and the page goes back to the list.
            if( GUILayout.Button("決定" ) && m_addSecond > 0 ) {
                GameUtility.addSecond += m_addSecond;
                m_addSecond = 0;
                m_dispMode = DispMode.List;
            }
            GUILayout.EndHorizontal();
        }

	} //SceneItemDebug
}
