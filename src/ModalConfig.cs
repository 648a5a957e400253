/*
 * Settings modal that loads the saved user config into sliders and toggles, lets the user change
 * them, and writes them back when it closes. _OnStart wraps its setup in beginLock/endLock, and
 * the change handlers return early while isLocked. As a result they neither write values nor play
 * sounds while the controls are first populated. Live volume changes go straight to
 * GO.UD.data.conf and the audio outputs. The close callback copies every control into the config,
 * rebuilds the main menu if the layout changed, marks the data modified and saves it.
 */
using UnityEngine;
using Game;

//==================================================================
// ModalConfig
// ユーザー設定
//==================================================================
public class ModalConfig : ModalBase
{
	bool m_isInitialize;

	// ------------------------------- Protected

	protected override void _OnStart()
	{
		base._OnStart();

		beginLock ();

		GameObject objBase = Base;

		MessageData msg = GO.MsgMaster;
		GameExtention.SetChildLabelText(objBase, "tx_caption_#442200(001)", msg.GetText("KEY_settings01"));
		GameExtention.SetChildLabelText(objBase, "tx_bgm_#442200(004)", msg.GetText("KEY_settings02"));
		GameExtention.SetChildLabelText(objBase, "tx_se_#442200(008)", msg.GetText("KEY_settings03"));
		GameExtention.SetChildLabelText(objBase, "tx_restore_#442200(012)", msg.GetText("KEY_settings04"));
		GameExtention.SetChildLabelText(objBase, "txg_BtnFontA00_ac(020)", msg.GetText("KEY_settings08"));
		GameExtention.SetChildLabelText(objBase, "tx_pushNotify_#442200(014)", msg.GetText("KEY_settings05"));
		GameExtention.SetChildLabelText(objBase, "txg_BtnFontA00_ac(023)", msg.GetText("KEY_settings11"));
		GameExtention.SetChildLabelText(objBase, "tx_btnPos00_#442200(033)", msg.GetText("KEY_settings06"));
		GameExtention.SetChildLabelText(objBase, "tx_btnPos01_#442200(036)", msg.GetText("KEY_settings07"));
		GameExtention.SetChildLabelText(objBase, "tx_btnPos02_#442200(037)", msg.GetText("KEY_settings07_2"));
		
		Game.SaveData.UserConfig userConfig = GO.UD.data.conf;
		
		VolumeBGM = userConfig.volumeBgm;
		VolumeSE = userConfig.volumeSe;
		IsPushNotification = userConfig.isPushNotification;
		// Each toggle is on only when the stored layout matches it exactly, so any other stored
		// value leaves both toggles off.
		IsMenuLayoutL = (userConfig.menuLayoutType == (int)Game.GameTypes.MenuLayoutType.Left);
		IsMenuLayoutR = (userConfig.menuLayoutType == (int)Game.GameTypes.MenuLayoutType.Right);

		SetButtonClickEvent("btn_00_btnPlus(005)", this, "OnPlusBgm");
		SetButtonClickEvent("btn_00_btnMinus(006)", this, "OnMinusBgm");
		SetButtonClickEvent("btn_00_btnPlus(009)", this, "OnPlusSe");
		SetButtonClickEvent("btn_00_btnMinus(010)", this, "OnMinusSe");
		SetButtonClickEvent("btn_00_BtnBase00(021)", this, "OnRestore");
		SetButtonClickEvent(PushNotificationButton, this, "OnPushNotification");
		// This shows either the restored mark or the restore button, according to the saved flag.
		_UpdateRestore();
		
		GameObject sliSE = SliderSE;
		UISlider uiSlider = sliSE.GetComponent<UISlider>();
		// Dragging the SE slider plays a sample sound only when the drag ends, not on every value
		// change.
		uiSlider.onDragFinished = OnChangeSEFinished;

		// The callback ignores the result number, so the settings are saved whatever result the
		// modal closes with.
		SetResultCallback(_OnCloseCallback);
		endLock ();
	}

	GameObject SliderBGM
	{
		get { return GameExtention.FindChild(Base, "sli_lr_00_b=sliderB_g=sliderG_t=sliderT(007)"); }
	}
	GameObject SliderSE
	{
		get { return GameExtention.FindChild(Base, "sli_lr_00_b=sliderB_g=sliderG_t=sliderT(011)"); }
	}
	public float VolumeBGM
	{
		get { return SliderBGM.GetComponent<UISlider>().value; }
		// The value is clamped to 0–1, so repeated steps stop at the ends: 0.95 + 0.1 stores 1,
		// and 0.05 - 0.1 stores 0.
		set { SliderBGM.GetComponent<UISlider>().value = Mathf.Clamp01(value); }
	}
	public float VolumeSE
	{
		get { return SliderSE.GetComponent<UISlider>().value; }
		set { SliderSE.GetComponent<UISlider>().value = Mathf.Clamp01(value); }
	}

	GameObject MenuLayoutL
	{
		get { return GameExtention.FindChild(Base, "btn_00_checkOff_checkOn(035)"); }
	}
	GameObject MenuLayoutR
	{
		get { return GameExtention.FindChild(Base, "btn_00_checkOff_checkOn(034)"); }
	}
	public bool IsMenuLayoutL
	{
		get { return MenuLayoutL.GetComponent<UIToggle>().value; }
		set { MenuLayoutL.GetComponent<UIToggle>().value = value; }
	}
	public bool IsMenuLayoutR
	{
		get { return MenuLayoutR.GetComponent<UIToggle>().value; }
		set { MenuLayoutR.GetComponent<UIToggle>().value = value; }
	}
	// ------------------------------- public
	
	public void OnPlusBgm()
	{
		// This steps the slider by 0.1 through the clamping setter. The saved config takes the
		// value only in OnChangeBGM or when the modal closes.
		VolumeBGM += 0.1f;
		base.PlaySeButtonOn();
	}

	
	public void OnMinusBgm()
	{
		VolumeBGM -= 0.1f;
		base.PlaySeButtonOn();
	}
	
	
	public void OnPlusSe()
	{
		VolumeSE += 0.1f;
		// Plays the sample sound so the new SE level can be heard.
		OnChangeSEFinished();
	}

	
	public void OnMinusSe()
	{
		VolumeSE -= 0.1f;
		OnChangeSEFinished();
	}
	
	
	public void OnChangeBGM()
	{
		if (isLocked)	return;
		
		float val = VolumeBGM;
		// Only the in-memory config and the live player change here; writing to storage happens in
		// _OnCloseCallback.
		GO.UD.data.conf.volumeBgm = val;
		GO.BGM.Volume = val;
	}
	
	
	public void OnChangeSE()
	{
		if (isLocked)	return;

		float val = VolumeSE;
		GO.UD.data.conf.volumeSe = val;
		GO.SE.Volume = val;
		// SE and VOICE share one saved volume value.
		GO.VOICE.Volume = val;
	}

	public void OnChangeSEFinished()
	{
		if (isLocked)	return;

		GO.SE.Play(4);
	}
	
	
	void _UpdateRestore()
	{
		bool restored = GO.UD.data.conf.isRestoreData;
		GameExtention.FindChild(Base, "spr_00_Restored(013)").SetActive(restored);
		GameExtention.FindChild(Base, "BtnRestore(019)").SetActive(!restored);
	}

	public void OnRestore()
	{
		base.PlaySeButtonOn();
		
		// The delegate runs when the restore finishes. On success it refreshes the restore display
		// and saves; on failure nothing changes.
		GO.IapPurchaser.RestorePurchases(
		delegate(bool result) {
			if(result){
				_UpdateRestore();
				GO.UD.SaveData();
			}
		});
	}

	GameObject PushNotificationButton
	{
		get { return GameExtention.FindChild(Base, "btn_00_checkOff_checkOn(016)"); }
	}
	public bool IsPushNotification
	{
		get { return PushNotificationButton.GetComponent<UIToggle>().value; }
		set { PushNotificationButton.GetComponent<UIToggle>().value = value; }
	}

	public void OnPushNotification()
	{
		PlaySeButtonOn();
	}
	
	void _OnCloseCallback(ModalBase i_base, int i_resultNo)
	{
		Game.SaveData.UserConfig userConfig = GO.UD.data.conf;
		
		userConfig.volumeBgm = VolumeBGM;
		userConfig.volumeSe = VolumeSE;
		userConfig.isPushNotification = IsPushNotification;
		// Right is chosen whenever the left toggle is off, even if the right toggle is also off.
		Game.GameTypes.MenuLayoutType menuType = IsMenuLayoutL ? Game.GameTypes.MenuLayoutType.Left : Game.GameTypes.MenuLayoutType.Right;
		// The menu is rebuilt, its layer changed in FarmBG and any CoinGet button label updated
		// only when the layout really differs from the stored byte.
		if ((byte)menuType !=  userConfig.menuLayoutType)
		{
			userConfig.menuLayoutType = (byte)menuType;
			GO.GC.DeleteMainMenu();
			GO.GC.CreateMainMenu();
			GO.GC.FarmBG.ChangeMenuLayer();

			GameObject objCoinGet = GameExtention.FindChild(GO.GC.ActiveScene.UI, "CoinGet");
			if (objCoinGet != null)
			{
				objCoinGet.GetComponent<CoinGetButton>().UpdateButtonLabel();
			}
		}

		GO.UD.Modify = true;		// セーブ実行

		GO.UD.SaveData();
	}
}
