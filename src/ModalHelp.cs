/*
 * Help sheet that pages through message texts KEY_help01 to KEY_help10, wrapping at both ends.
 * Each drawn page fades and slides in. The current page is kept in the static playNumber, so
 * reopening the sheet shows the page after the last one viewed.
 */
using UnityEngine;
using Game;

//==================================================================
// ModalHelp
// ヘルプシート
//==================================================================
public class ModalHelp : ModalBase
{
	// ------------------------------- Protected
	static public int playNumber = 0;
	const int playNumberMax = 10;

	protected override void _OnStart()
	{
		base._OnStart();

		// The number is incremented and then wrapped: a playNumber of 0 opens page 1, and 10 opens
		// page 1 again.
		playNumber = _DrawHelpString(++playNumber);
		GameExtention.SetChildLabelText(Base, "txg_BtnFontA00_ac(006)", GO.MsgMaster.GetText("KEY_help00"));
		GameExtention.SetChildLabelText(Base, "txg_BtnFontA00_ac(010)", GO.MsgMaster.GetText("KEY_settings11"));
	}

	public void OnNext()
	{
		PlaySeButtonOn();
		playNumber = _DrawHelpString(++playNumber);
	}

	public void OnPrev()
	{
		PlaySeButtonOn();
		playNumber = _DrawHelpString(--playNumber);
	}

	int _DrawHelpString(int i_number)
	{
		GameObject g = base.gameObject;

		// The tween drives _InUpdated from 0 to 1 over 0.4 s. Calling it with 0 straight away
		// hides the text before the first tween step.
		iTween.ValueTo(g, iTween.Hash(
			"from", 0.0f,
			"to", 1.0f,
			"time", 0.4f,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "_InUpdated"));
		_InUpdated(0.0f);



		if (i_number <= 0)
		{
			i_number = playNumberMax;
		}
		else if(i_number > playNumberMax)
		{
			i_number = 1;
		}

		// D2 pads the page number to two digits, so page 3 reads KEY_help03.
		string text = GO.MsgMaster.GetText(string.Format("KEY_help{0:D2}", i_number));
		GameExtention.SetChildTagLabelText(g, "Text", text);

		return i_number;
	}

	void _InUpdated(float i_value)
	{
		GameObject text = GameExtention.FindChild(Base, "tx_message_orh_m11_#442200(001)");
		text.GetComponent<UIWidget>().alpha = i_value;
		// X runs from -128 at 0 to 0 at 1, so the text slides in from the left as it fades in.
		GameExtention.SetLocalPositionX(text.transform, i_value * 128.0f - 128.0f);
	}
}
