/*
 * Drives the gacha top panel: it fills the header and button captions from the message master,
 * enables or disables the draw and back buttons, and slides the header and button group into place
 * while fading. The Visible setter ties these steps together, and SceneGacha toggles it through
 * IsUIDisp as the draw animation starts and as the scene resets.
 */
using UnityEngine;

public class GachaTop : ObjectBase {
	
	private bool m_isVisible;
	/// <summary>
	/// Filled on first use by SceneClass, which looks the scene up again only while this is null.
	/// </summary>
	private SceneGacha m_sceneGachaClass;
	private GameObject m_objWin;
	private GameObject m_objBtnGroup;
	
	/// <summary>
	/// UIInfoが紐付いてるSceneGacha
	/// </summary>
	/// <value>The scene class.</value>
	private SceneGacha SceneClass
	{
		get
		{
			if(m_sceneGachaClass == null)
			{
				m_sceneGachaClass = Game.GlobalObjects.Instance.GC.ActiveScene.GetComponent<SceneGacha>();
			}
			return( m_sceneGachaClass );
		}
	}
	
	//--------------------------------
	// private override function
	//--------------------------------
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void _OnStart()
	{
		_UpdateMessageText();

		Visible = true;
	}
	
	/// <summary>
	/// Fade Updateが呼ばれた時の更新処理
	/// </summary>
	/// <param name="i_value">I value.</param>
	protected override void _OnFadeUpdate(float i_value)
	{
		// The header slides from y 64 to 0 and the button group from y -64 to 0. At i_value 0.5
		// the header sits at 32 and the buttons at -32. Only y changes, so x and z are kept.
		Vector3 l_pos;
		l_pos = Window.transform.localPosition;
		l_pos.y = Mathf.Lerp(  64f, 0f, i_value );
		Window.transform.localPosition = l_pos;

		l_pos = BtnGroup.transform.localPosition;
		l_pos.y = Mathf.Lerp(-64f, 0f, i_value);
		BtnGroup.transform.localPosition = l_pos;
	}
	
	//--------------------------------
	// public function
	//--------------------------------
	
	/// <summary>
	/// ウインドウ
	/// </summary>
	/// <value>ウインドウ</value>
	public GameObject Window
	{
		get
		{
			if(m_objWin == null)
			{
				m_objWin = GameExtention.FindChild( gameObject , "GachaHeader(000)");
			}
			return(m_objWin);
		}
	}
	
	/// <summary>
	/// ボタングループ
	/// </summary>
	/// <value>ボタングループ</value>
	public GameObject BtnGroup
	{
		get
		{
			if(m_objBtnGroup == null)
			{
				m_objBtnGroup = GameExtention.FindChild( gameObject , "GachaBtn(005)");
			}
			return(m_objBtnGroup);
		}
	}
	
	/// <summary>
	/// リトライ用のボタン
	/// </summary>
	/// <value>The _UI button body entry.</value>
	private UIButton _UIButtonGacha
	{
		// This is not cached, so each access searches BtnGroup for the child again. If that child
		// is renamed, enabling the button breaks.
		get
		{
			return GameExtention.FindChild( BtnGroup , "btn_00_BtnBase02(008)").GetComponent<UIButton>();
		}
	}

	/// <summary>
	/// 戻る用のボタン
	/// </summary>
	/// <value>The _GU I_ button back.</value>
	private UIButton _UIButtonBack
	{
		get
		{
			return GameExtention.FindChild( BtnGroup , "btn_00_BtnBase03(011)").GetComponent<UIButton>();
		}
	}

	private void _UpdateMessageText()
	{	
		Game.MessageData msg = Game.GlobalObjects.Instance.MsgMaster;

		string l_info;
		// The 1000 shown here matches the coin cost that SceneGacha checks in IsGachaOK and
		// deducts. The unaffordable caption also passes the lineup count.
		if(SceneClass.IsGachaOK)
		{
			l_info = string.Format(msg.GetText("KEY_capsule05"), 1000);
		}
		else
		{
			l_info = string.Format(msg.GetText("KEY_capsule02"), 1000, Game.GlobalObjects.Instance.Gacha.GachaLinupCount);
		}


		GameExtention.SetChildLabelText( Window, "tx_caption_#442200(001)" , msg.GetText("KEY_capsule01") );
		GameExtention.SetChildLabelText( Window, "tx_caption_orh_m2_#442200(003)" , l_info );

		GameExtention.SetChildLabelText( BtnGroup , "txg_BtnFontA00_ac(007)" , msg.GetText("KEY_capsule06") );
		GameExtention.SetChildLabelText( BtnGroup , "txg_BtnFontA00_ac(010)" , msg.GetText("KEY_capsule08") );

	}
	
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="GachaTop"/> is visible.
	/// </summary>
	public bool Visible
	{
		get{ return m_isVisible;}
		set{ 
			// Nothing happens unless the value changes. The field starts false, so the first set
			// to true in _OnStart runs the fade-in, and repeated sets of the same value are
			// ignored.
			if(m_isVisible != value)
			{
				if(value == true)
				{
					// The texts are refreshed on each show because the coin balance, and so which
					// caption applies, can change between draws.
					_UpdateMessageText();
					
					_UIButtonGacha.isEnabled = true;
					_UIButtonBack.isEnabled = true;
					
					FadeIn(null);
				}
				else
				{
					_UIButtonGacha.isEnabled = false;
					_UIButtonBack.isEnabled = false;
					FadeOut(null);
				}
				m_isVisible = value;
			}
		}
	}
	
}
