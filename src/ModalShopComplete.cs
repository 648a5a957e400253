/*
 * Purchase-complete modal that sets its texts and reports one of two results to the caller's
 * result callback. The home button gives Home (1), and any other close gives Back (0). ModalShop
 * closes itself on Home and stays open on Back.
 */
using UnityEngine;
using Game;

//==================================================================
// ModalShopComplete
// ショップ購入完了
//==================================================================
public class ModalShopComplete : ModalBase
{
	public enum ResultNo
	{
		Back = 0,		// もどる
		Home = 1,		// ホームへ戻る
	}

	// ------------------------------- Protected
	protected override void _OnStart()
	{
		base._OnStart();

		GameObject objBase = Base;
		
		MessageData msg = GlobalObjects.Instance.MsgMaster;
		GameExtention.SetChildLabelText(objBase, "tx_caption_#442200(001)", msg.GetText("KEY_shop06"));
		GameExtention.SetChildLabelText(objBase, "tx_message_orh_m8_#442200(003)", msg.GetText("KEY_shop07"));
		GameExtention.SetChildLabelText(objBase, "txg_BtnFontA00_ac(005)", msg.GetText("KEY_shop08"));
		GameExtention.SetChildLabelText(objBase, "txg_BtnFontA00_ac(008)", msg.GetText("KEY_shop09"));
	}

	// ------------------------------- public
	
	//----------------------------------------------------
	// ボタンイベント
	//----------------------------------------------------
	public void OnHome()
	{
		Result = (int)ResultNo.Home;
		PlaySeButtonOn();
		// This uses _Close rather than the overridden OnClose, which would set Result back to
		// Back.
		_Close();
	}
	//----------------------------------------------------
	// クローズイベント
	//----------------------------------------------------
	public override void OnClose()
	{
		Result = (int)ResultNo.Back;
		base.OnClose();
	}
}
