/*
 * Shows a coin amount with localized caption and button texts, and reports through Result which
 * button closed it. Coin must be set above zero before _OnStart runs. Closing yields Cancel (-1)
 * and the replay button yields Retry (10).
 */
using UnityEngine;
using Game;

//==================================================================
// ModalCoinGet
// コイン獲得モーダル
//==================================================================
public class ModalCoinGet : ModalBase
{
	public enum ResultNo
	{
		Cancel = -1,	// キャンセルボタン
		Retry = 10,		// Retryボタン
	}
	int m_getCoin;
	public int Coin
	{
		get { return m_getCoin; }
		set { m_getCoin = value; }
	}

	// ------------------------------- Protedted

	protected override void _OnStart()
	{
		base._OnStart();

		DebugUtility.Assert(Coin > 0, "コインがセットされてません");
		GameObject objBase = GameExtention.FindChildTag(gameObject, "Base");

		GlobalObjects GO = SingletonMonoBehaviour<GlobalObjects>.Instance;
		MessageData msg = GO.MsgMaster;
		GameExtention.SetChildLabelText(objBase, "tx_caption_#442200(001)", msg.GetText("KEY_ad01"));
		// The KEY_ad02 text serves as a format string, with Coin as its first argument.
		GameExtention.SetChildLabelText(objBase, "tx_GetCoin_#442200(004)", string.Format(msg.GetText("KEY_ad02"), Coin));
		GameExtention.SetChildLabelText(objBase, "txg_BtnFontA00_ac(007)", msg.GetText("KEY_ad04"));
		GameExtention.SetChildLabelText(objBase, "txg_BtnFontA00_ac(010)", msg.GetText("KEY_ad03"));
	}
	
	public override void OnClose ()
	{
		Result = (int)ResultNo.Cancel;
		base.OnClose ();
	}
	
	// ------------------------------- public

	public void OnReplay()
	{
		Result = (int)ResultNo.Retry;
		// The base close is called directly, so the overridden OnClose does not replace Retry with
		// Cancel.
		base.OnClose ();
	}
}
