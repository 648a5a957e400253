/*
 * Drives the main menu panel. On start it fills header labels from message text, refreshes the
 * coin badge and shifts the panel sideways by the gap between the screen's aspect ratio and the UI
 * root's design ratio. Button handlers only play a sound and record a pending Execute value. The
 * next _OnUpdate passes that value to CheckExecute and resets it to None, so only the last press
 * before an update is acted on. When isAnimDebugMode is set, start-up work and all actions are
 * skipped.
 */
using UnityEngine;
using System;
using Game;
using static Game.GameTypes;

public class MainMenu : ObjectBase
{
	// ------------------------------------------------
	// protected method
	// ------------------------------------------------
	protected override void _OnAwake()
	{
		base._OnAwake();

		St = State.None;
		// Exe starts at None, so _OnUpdate runs nothing until a button handler sets it.
		Exe = Execute.None;
	}

	protected override void _OnStart()
	{
		// In animation debug mode the labels, badge and layout shift are all skipped.
		if (isAnimDebugMode)
		{
			return;
		}
		
		MessageData msg = GO.MsgMaster;
		GameExtention.SetChildLabelText(gameObject, "txg_CmnFontA00_ac(002)", msg.GetText("KEY_header03"));
		GameExtention.SetChildLabelText(gameObject, "txg_CmnFontA00_ac(005)", msg.GetText("KEY_header04"));
		GameExtention.SetChildLabelText(gameObject, "txg_CmnFontA00_ac(008)", msg.GetText("KEY_header05"));
		GameExtention.SetChildLabelText(gameObject, "txg_CmnFontA00_ac(011)", msg.GetText("KEY_header06"));
		GameExtention.SetChildLabelText(gameObject, "txg_CmnFontA00_ac(014)", msg.GetText("KEY_header07"));

		// バッジ
		UpdateBadge();

		// UIRootの設定に合わせます
		UIRoot uiroot = GameObject.Find("UI Root").GetComponent<UIRoot>();
		// This is the design aspect ratio that the UI root lays out against.
		float level = (float)uiroot.manualWidth / (float)uiroot.manualHeight;

		// Diff is positive when the screen is wider than the design ratio. For example, a 1136x640
		// root (1.775) on a 2436x1125 screen (about 2.165) gives a diff of about 0.39, so the
		// panel moves about 203 units.
		float diff = (float)Screen.width / (float)Screen.height - level;
		if (diff != 0.0f)
		{
			float m = diff * 520.0f;
			GameObject mainmenu = GameExtention.FindChild(gameObject, "MainMenu(000)");
			// The offset is mirrored, so the Left layout moves the panel the opposite way from
			// every other layout.
			if (menuLayoutType == MenuLayoutType.Left)
			{
				GameExtention.AddLocalPositionX(mainmenu.transform, -m);
			}
			else
			{
				GameExtention.AddLocalPositionX(mainmenu.transform, m);
			}
		}
	}

	protected override void _OnUpdate()
	{
		base._OnUpdate();

		if (isAnimDebugMode)
		{
			return;
		}

		// The reset comes after the call, so a pending action is used up even when CheckExecute
		// ignores it because a modal is open.
		if (Exe != Execute.None)
		{
			CheckExecute(Exe);
			Exe = Execute.None;
		}
	}

	//----------------------------------------------------
	// public method
	//----------------------------------------------------
	[SerializeField]
	public MenuLayoutType menuLayoutType;
	[SerializeField]
	public bool isAnimDebugMode;

	GameObject BadgeObj
	{
		get
		{
			if (m_badgeObj == null)
			{
				m_badgeObj = GameExtention.FindChild(gameObject, "GachaBadge(016)");
			}

			return m_badgeObj;
		}
	}
	GameObject m_badgeObj;
	/// <summary>
	/// -1 differs from any count computed from a non-negative coin total, so the first UpdateBadge
	/// call always refreshes the badge.
	/// </summary>
	int m_badgeCount = -1;
	public void UpdateBadge()
	{
		// The badge shows thousands of coins, capped at 999: 12,345 coins gives 12, and 1,500,000
		// gives 999.
		int count = GO.UD.Coin / 1000;
		if (count > 999)
		{
			count = 999;
		}
		// The badge UI is touched only when the displayed count changes.
		if (count != m_badgeCount)
		{
			m_badgeCount = count;

			BadgeObj.SetActive(m_badgeCount > 0);
			GameExtention.SetChildLabelText(BadgeObj, "tx_BadgeNum_#ffffff(017)", m_badgeCount.ToString());
			// The background widens by 16 per digit: 7 gives 38, 42 gives 54 and 999 gives 70.
			GameExtention.FindChild(BadgeObj, "spr_00_BadgeBG(018)").GetComponent<UISprite>().width = 22 + 16 * m_badgeCount.ToString().Length;
		}
	}

	void _PlaySe()
	{
		GO.SE.Play(6);
	}

	enum State
	{
		None,
		Open,		// 開く処理中
		Idle,		// 開いた状態
		Close,		// 閉じる処理中
	}
	State St
	{
		set;
		get;
	}
	enum Execute
	{
		None,
		Warehouse,		// 倉庫
		Shop,			// ショップ
		Gacha,			// ガチャ
		Config,			// 設定
		Help,			// ヘルプ
	}
	Execute Exe
	{
		set;
		get;
	}

	/// <summary>
	/// Does nothing while any modal is open. Most actions instantiate a modal prefab from
	/// Resources. Gacha instead saves through GO.UD.SaveData, sets the header to Close and changes
	/// scene.
	/// </summary>
	void CheckExecute(Execute i_exe)
	{
		if (ModalBase.IsOnModal())
		{
			return;
		}

		switch(i_exe)
		{
		case Execute.Warehouse:
			GameObject.Instantiate(Resources.Load("Data/NGUI/Prefabs/00_common/WarehouseModal00"));
			break;
		case Execute.Shop:
			GameObject.Instantiate(Resources.Load("Data/NGUI/Prefabs/00_common/ShopModal00"));
			break;
		case Execute.Gacha:
			GO.UD.SaveData();
			GO.GC.UIHeader.SetState(MainHeader.State.Close);
			GO.ChangeScene("SceneGacha");
			break;
		case Execute.Config:
			GameObject.Instantiate(Resources.Load("Data/NGUI/Prefabs/00_common/ConfigModal00"));
			break;
		case Execute.Help:
			GameObject.Instantiate(Resources.Load("Data/NGUI/Prefabs/01_help/HelpModal"));
			break;
		}
	}

	//----------------------------------------------------
	// event
	//----------------------------------------------------
	public void OnWarehouse()
	{
		_PlaySe();
		// The sound still plays in debug mode; only the action is suppressed.
		if (isAnimDebugMode) return;
		Exe = Execute.Warehouse;
	}

	public void OnShop()
	{
		_PlaySe();
		if (isAnimDebugMode) return;
		Exe = Execute.Shop;
	}

	public void OnGacha()
	{
		_PlaySe();
		if (isAnimDebugMode) return;
		Exe = Execute.Gacha;
	}

	public void OnConfig()
	{
		_PlaySe();
		if (isAnimDebugMode) return;
		Exe = Execute.Config;
	}

	public void OnHelp()
	{
		_PlaySe();
		if (isAnimDebugMode) return;
		Exe = Execute.Help;
	}
}
