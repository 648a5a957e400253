/*
 * Shows the unit just drawn with its name, a NEW mark and an animated thumbnail. It reports the
 * player's choice through Result as a ResultNo value, and SceneGacha's result callback turns that
 * value into another draw, a return to the main scene or a reset.
 */
using UnityEngine;

public class ModalGetItemGacha : ModalBase {

	public enum ResultNo
	{
		OneMore,
		Back,
		Cancel,
	}

	//--------------------------------
	// public member
	//--------------------------------
	
	public string UnitId{
		private get;
		set;
	}

	public bool IsNew{
		private get;
		set;
	}
	//--------------------------------
	// private override function
	//--------------------------------
	
	/// <summary>
	//  Called when the application starts. 
	/// </summary>
	protected override void _OnStart ()
	{
		base._OnStart();

		GameObject l_base = GameExtention.FindChildTag( gameObject , "Base");

		Game.MessageData msg = GO.MsgMaster;
		Game.AssetUnitMaster.Data data = GO.UM.GetData( UnitId );

		GameExtention.SetChildLabelText( l_base , "tx_caption_#442200(001)", msg.GetText("KEY_capsule03") );
		GameExtention.SetChildLabelText( l_base , "tx_itemName_#442200(010)", string.Format( msg.GetText("KEY_capsule04") , data.name ) );
		GameExtention.SetChildLabelText( l_base , "tx_new_#FF2600(009)", msg.GetText("KEY_inventory08") );
		// The NEW label is filled even when it is hidden. IsNew only toggles whether it is active.
		GameExtention.FindChild( l_base , "tx_new_#FF2600(009)" ).SetActive( IsNew );

		GameExtention.SetChildLabelText( l_base , "txg_BtnFontA00_ac(007)", msg.GetText("KEY_capsule07") );
		GameExtention.SetChildLabelText( l_base , "txg_BtnFontA00_ac(004)", msg.GetText("KEY_capsule08") );
		SetThumbnail( l_base , UnitId );

		// ScaleFrom animates the thumbnail from 0.3 of its size back to its current scale over 0.5
		// seconds, with an elastic overshoot.
		iTween.ScaleFrom(GameExtention.FindChildTag(l_base,"Thumb"), iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f, "delay", 0f, "easetype", iTween.EaseType.easeOutElastic));

	}
	
	//--------------------------------
	// public function
	//--------------------------------
	
	//--------------------------------
	// Action
	//--------------------------------

	public override void OnClose ()
	{
		// Closing through the generic close path reports Cancel, which the scene handles as a
		// reset.
		Result = (int)ResultNo.Cancel;
		base.OnClose();
	}

	/// <summary>
	/// Raises the one more event.
	/// </summary>
	public void OnOneMore()
	{
		Result =(int)ResultNo.OneMore;

		PlaySeButtonOn();

		_Close();
	}
	
	/// <summary>
	/// Raises the back event.
	/// </summary>
	public void OnBack()
	{
		Result =(int)ResultNo.Back;

		PlaySeClose();

		_Close();
	}
}
