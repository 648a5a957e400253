/*
 * Scroll-view modal that sets its caption and button texts and puts the KEY_shop05_A text into the
 * tagged scroll item. It calls RepositionItem only after that text is set.
 */
using UnityEngine;
using Game;

//==================================================================
// ModalTokushoho
// ショップ、特商法表記
//==================================================================
public class ModalTokushoho : ModalScrollView
{
	protected override void _OnStart()
	{
		base._OnStart();

		MessageData msg = GlobalObjects.Instance.MsgMaster;
		GameExtention.SetChildLabelText(Base, "tx_caption_#442200(002)", msg.GetText("KEY_shop10"));

		GameExtention.SetChildLabelText(Base, "txg_BtnFontA00_ac(011)", msg.GetText("KEY_shop08"));
		
		GameObject g = GameExtention.FindChildTag(ScrollViewInFrame, "ScrollItem");
		GameExtention.SetChildTagLabelText(g, "Text", msg.GetText("KEY_shop05_A"));

		RepositionItem();
	}
}
