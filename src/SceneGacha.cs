/*
 * Runs the gacha scene as a polled state machine. The buttons start a draw that deducts coins and
 * plays the animation, _OnUpdate watches the animation's timing flags to hide the top panel and
 * then open the result modal, and the modal's callback draws again, leaves for the main scene or
 * resets. The flags IsUITouch, IsBack, IsUIDisp and IsGetGachaDisp are shared by these paths and
 * stop input or the modal from firing twice.
 */
using UnityEngine;

public class SceneGacha : SceneBase {
	
	public GameObject m_prefabModalGetGacha;

	private SwfGacha m_SwfGacha = null;
	private GachaTop m_GachaTop = null;

	private Game.GachaMaster.Result m_getUnit;

	private bool m_isUIDisp = false;
	private bool m_isGetGachaDisp = false;

	private bool IsBack 
	{
		get;
		set;
	}

	/// <summary>
	/// Gates OnGacha and OnBack. It is cleared while a draw plays or the scene is leaving, and
	/// OnReset sets it again.
	/// </summary>
	private bool IsUITouch
	{
		get;
		set;
	}
	private bool IsUIDisp
	{
		get{ return m_isUIDisp; }
		// Each assignment is forwarded to GachaTop.Visible, so a change here fades the panel in or
		// out.
		set{ m_isUIDisp = value; UIInfoWindow.Visible = m_isUIDisp; }
	}

	private bool IsGetGachaDisp
	{
		get{ return m_isGetGachaDisp;}
		set
		{
			// Setting this to true opens the modal at once. Setting it to false only clears the
			// flag, so the next get timing can open the modal again.
			m_isGetGachaDisp = value;
			if( m_isGetGachaDisp == true)
			{
				_OpenGetGachaWindow();
			}
		}
	}

	//--------------------------------
	// private override function
	//--------------------------------
	
	/// <summary>
	/// Called when the application starts. 
	/// </summary>
	protected override void _OnStart ()
	{
		base._OnStart ();

       DebugUtility.Assert(m_prefabModalGetGacha != null, "プレファブの指定がされてません");

		IsBack = false;
		IsUITouch = true;
		IsUIDisp = true;
		IsGetGachaDisp = false;
	}

	/// <summary>
	/// Scene移動されてON
	/// </summary>
	protected override void _OnEnable()
	{
		GO.ActiveGameController( true , this, false);
	}
	
	/// <summary>
	/// Scene移動されてOFF
	/// </summary>
	protected override void _OnDisable()
	{
		// nullの場合は無視する。アプリケーション終了時にNullになる事があるので判定を親加える。
		if( GO != null )
		{
			GO.ActiveGameController( false , null, false);
		}
	}
	
	/// <summary>
	/// Update
	/// </summary>
	protected override void _OnUpdate()
	{
		base._OnUpdate();


		if(Gacha.IsPlay == true)
		{
			// The else-if keeps hiding the panel and opening the modal in separate frames. IsBack
			// stops the modal from reopening while the scene is leaving.
			if( IsUIDisp == true
			 && Gacha.IsOutTimming == true )
			{
				IsUIDisp = false;
			}
			else if(IsBack == false
				&& IsGetGachaDisp == false
				&& Gacha.IsGetTimming == true)
			{
				IsGetGachaDisp = true;
			}

		}
	
		if( IsUIDisp == true && Input.GetKeyDown(KeyCode.Escape) == true) { _SceneBack();}
	}
	
	//--------------------------------
	// public function
	//--------------------------------


	/// <summary>
	/// ガチャが引ける状態か
	/// </summary>
	/// <value><c>true</c> if this instance gacha U; otherwise, <c>false</c>.</value>
	public bool IsGachaOK
	{
		get
		{
			// A draw costs 1000 coins. With exactly 1000 the draw is allowed and leaves a balance
			// of 0.
			return GO.UD.Coin >= 1000;
		}
	}
	
	/// <summary>
	/// ガチャ演出クラス
	/// </summary>
	/// <value>The gacha.</value>
	public SwfGacha Gacha
	{
		get
		{
			if( m_SwfGacha == null )
			{
				GameObject l_gachaRootObject = GameObject.Find("SceneGacha");
				
				DebugUtility.Assert(l_gachaRootObject != null, "ガチャ演出用のゲームオブジェクトが見つかりませんでした");
				
				m_SwfGacha = GameExtention.GetFindChildAndComponent<SwfGacha>( l_gachaRootObject , "MovieClip");
			}
			return( m_SwfGacha );
		}
	}
	
	/// <summary>
	/// 敵を倒す時の情報を表示してるクラス
	/// </summary>
	/// <value>The user info window.</value>
	public GachaTop UIInfoWindow
	{
		get
		{
			if( m_GachaTop == null)
			{
				GameObject l_object = GameExtention.FindChild( UI , "GachaTop");
				
				DebugUtility.Assert(l_object != null, "UIガチャ情報が見つかりませんでした");
				
				m_GachaTop = l_object.GetComponent<GachaTop>();
			}
			return( m_GachaTop );
		}
	}
		
	private void _Lottery()
	{
		var gm = GO;

		// Coins are deducted before the lottery result is stored, and the header display is
		// updated to the new balance.
		gm.UD.Coin -= 1000;
		gm.GC.UIHeader.Coin = gm.UD.Coin;
		m_getUnit = gm.Gacha.Lottery;
	}

	private void _OpenGetGachaWindow()
	{
		// Only _Lottery sets m_getUnit, so a draw must have run before the modal opens.
		DebugUtility.Assert( m_getUnit != null , "まだ抽選されてません");

		// プレファブからオブジェクトを生成して、モーダルUI用のレイヤに移動させる。
		GameObject newObject = Instantiate( m_prefabModalGetGacha );
		ModalGetItemGacha modalClass = newObject.GetComponent<ModalGetItemGacha>();
		
		GO.GC.UIHeader.SetState( MainHeader.State.Open );
		modalClass.UnitId = m_getUnit.UnitId;
		modalClass.IsNew = m_getUnit.IsNew;
		modalClass.SetResultCallback(_GetGachaWindowResult);
	}
	
	private void _GetGachaWindowResult( ModalBase i_base , int i_resultNo )
	{
		// Cleared first so that the next draw's get timing can open a new modal.
		IsGetGachaDisp = false;

		GO.BGM.EnvHalfVlume = false;
		switch( i_resultNo )
		{
		case (int)ModalGetItemGacha.ResultNo.OneMore:
			_StartGacha(true);
			break;
		case (int)ModalGetItemGacha.ResultNo.Back:
			IsBack = true;
			IsUITouch = false;
			_SceneBack();
			break;
		case (int)ModalGetItemGacha.ResultNo.Cancel:
			OnReset();
			break;

		}
	}
	
	//--------------------------------
	// Actipn
	//--------------------------------
	
	public void OnGacha()
	{
		if(IsUITouch == false)
		{
			return;
		}
		GO.SE.Play ((int)SE_Id.Ui_Select0);
		_StartGacha (true);
	}
	
	public void OnBack()
	{
		if(IsUITouch == false)
		{
			return;
		}

	GO.SE.Play((int)SE_Id.Ui_Back);
	
		IsBack = true;
		IsUITouch = false;
		_SceneBack();
	}

	public void OnReset()
	{
		IsUITouch = true;
		IsUIDisp = true;

		Gacha.CurrentStart();
	}

	private void _SceneBack()
	{



		GO.ChangeScene( "SceneMain" , () =>
		                                 {
			GO.GC.IsSwipe = true;
			GO.GC.CreateMainMenu();
		                                 	});
		
	}
	
	
	private void _StartGacha( bool i_isBackArea )
	{
		if(IsGachaOK == true)
		{
			IsUITouch = false;
			GO.GC.UIHeader.SetState( MainHeader.State.Close );

			_Lottery();
			Gacha.PlayStart();
		}
		else
		{
			// i_isBackArea picks which warning code is shown. OnGacha and the OneMore result both
			// pass true.
			GameController.Warning l_code = i_isBackArea == true ? GameController.Warning.ErrorCoinLessGacha : GameController.Warning.ErrorCoinLessGachaNB; 

			GO.GC.ShowWarningEx( l_code ,
			                                       (ModalBase modal, int result) =>
				{
				_SceneBack();
				}
			                                      );
			// The reset runs right away, not when the warning closes. Closing the warning then
			// returns to the main scene.
			OnReset();
		                                      
		}
	}
}
