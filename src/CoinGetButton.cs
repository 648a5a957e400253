/*
 * Shows a coin-reward button on the title screen, driven by a state machine that advances only
 * while the title is displayed. From None it polls every 1.5 seconds until Unity Ads is
 * initialised, then slides the button up and fades it in to Idle. A press plays the
 * "rewardedVideo" placement if it is ready and today's count is under 20. Otherwise it shows a
 * warning and waits in Warning until the warning closes. The ad result grants 1000 coins through a
 * modal, whose Cancel returns the button to None and whose Retry tries another video.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;
using Game;

/// <summary>
/// 画面上部のコイン獲得ボタン
/// </summary>
public class CoinGetButton : ObjectBase
{
	/// <summary>
	/// The switch in _OnUpdate has no case for Check or Move, so those states only change through
	/// the coroutine, a fade callback, the ad result callback or the modal callback.
	/// </summary>
	public enum State
	{
		None,			// 表示していない状態
		Check,			// 広告準備中チェック
		Move,			// 表示、非表示しているとき
		Open,			// ボタンが表示された直後
		Idle,			// ボタンがアクティブ状態
		Close,			// ボタンが非表示する直前
		Video,			// 動画
		Warning,		// ワーニング表示中
	};
	// メンバー変数
	protected GameObject m_goBase;
	/// <summary>
	/// Written from the per-frame handlers, the fade callbacks, the ready-check coroutine,
	/// HandleShowResult and _ModalCoinGetResult.
	/// </summary>
	protected State m_state;
	private bool m_isInButton;
    //===========================================================================.
    // プロパティ.
    //===========================================================================.
    protected bool Visible
    {
        // Only the "Base" child is toggled, so the object this component sits on stays active
        // while the button is hidden.
        get { return this.Base.activeSelf; }
        set { this.Base.SetActive(value); }
    }

    protected GameObject Base
    {
        get
        {
            // Looked up with FindChildTag on first access and cached from then on.
            if (this.m_goBase == null) {
                this.m_goBase = this.gameObject.FindChildTag("Base");
            }
            return this.m_goBase;
        }
    }

    protected override void _OnStart()
	{
		base._OnStart();
		m_state = State.None;
		// The button starts hidden and parked at y -80, the same y that _MoveButton(false) tweens
		// to, so opening slides it up to 0.
		Visible = false;
		UpdateButtonLabel();
		transform.SetLocalPositionY(-80.0f);
	}
	protected override void _OnUpdate()
	{
		base._OnUpdate();

		// While the title is not shown, the state is frozen wherever it was.
		if (GO.IsTitleDisp == false) {
			// タイトル表示中以外は何もしない
			return;
		}
		switch (m_state) {
		case State.None:
			_OnNone();
			break;
		case State.Open:
			_OnOpen();
			break;
		case State.Idle:
			// オープンの待機時間
			break;
		case State.Close:
			_OnClose();
			break;
		case State.Video:
			_OnVideo();
			break;
		case State.Warning:
			_OnWarning();
			break;
		default:

			break;
		}
	}
	/// <summary>
	/// ボタンの有効、無効を切り替える
	/// </summary>
	protected void UpdateButtonEnable(bool i_isEnable)
	{
		// Acts only from None (show) or Idle (hide), so a press during a fade or slide is ignored;
		// unlike _OnOpen and _OnClose, this path fades without sliding.
		if (m_state == State.None && i_isEnable) {
			m_state = State.Open;
			Visible = true;
			FadeIn(() => {
				m_state = State.Idle;
			});
		} else if (m_state == State.Idle && !i_isEnable) {
			m_state = State.Close;
			FadeOut(() => {
				Visible = false;
				m_state = State.None;
			});
		}
	}
	/// <summary>
	/// コインボタンのラベル表示更新
	/// </summary>
    public void UpdateButtonLabel()
    {
        GameObject goLabel   = Base.FindChild("spr_00_CoinGetText(001)");
		GameObject goLabelE = Base.FindChild("spr_00_CoinGetTextE");
        GameObject btnCoin = gameObject.FindChild("btn_00_BtnCoinGet(002)");
        // Exactly one of the Japanese or English label sprites is left active.
        if (GO.LangType == GlobalObjects.LanguageType.JaJP)
        {
            goLabel.SetActive(true);
			goLabelE.SetActive(false);
        }
        else
        {
			goLabel.SetActive(false);
			goLabelE.SetActive(true);
        }
        //右上のCoinGetButtonの座標だけを変更する
        float BtnCoinGetLocalPosX = btnCoin.transform.localPosition.x;
        GameTypes.MenuLayoutType menuLayoutType = (GameTypes.MenuLayoutType)this.GO.UD.data.conf.menuLayoutType;
        // The button is mirrored when its x is on the same side as the menu layout: positive x
        // with Right, or negative x with Left.
        bool isCorrectionEnabled = ((BtnCoinGetLocalPosX > 0.0f) && (menuLayoutType == GameTypes.MenuLayoutType.Right))
                                    || ((BtnCoinGetLocalPosX < 0.0f) && (menuLayoutType == GameTypes.MenuLayoutType.Left));
        if (isCorrectionEnabled) {
            // The label keeps its offset from the button. For example, with the button at 300 and
            // the label at 340 the width is 40, so the button moves to -300 and the label to -260.
            float buttonLabelWidth = goLabel.transform.localPosition.x - BtnCoinGetLocalPosX;
            btnCoin.transform.SetLocalPositionX(-BtnCoinGetLocalPosX);
            goLabel.transform.SetLocalPositionX( (-BtnCoinGetLocalPosX) + buttonLabelWidth);
			goLabelE.transform.SetLocalPositionX( (-BtnCoinGetLocalPosX) + buttonLabelWidth);
        }
    }
    //===========================================================================.
    // ボタンイベント.
    //===========================================================================.
    /// <summary>
    /// ボタンが押された場合
    /// </summary>
    public void OnGetCoin()
    {
        GO.SE.Play(6);
		// Both outcomes leave GO.IsNoTitleBack true, because _showVideo sets it on success.
		if (_showVideo()) {
			m_state = State.Video;
		} else {
			// 動画再生できない状態なので,ステートを切って通常画面へ
			GO.IsNoTitleBack = true;
			m_state = State.Warning;
		}
    }
	/// <summary>
	/// 動画再生
	/// </summary>
	private bool _showVideo()
	{
		// The day's play count is raised before Show is called, so a video that then fails or is
		// skipped still counts toward the limit of 20.
		if (Advertisement.IsReady("rewardedVideo")) {
			if (_IsCheckDailyShowCount()) {
				GO.IsNoTitleBack = true;

				// ここで広告の表示回数を＋１しておく
				UserData ud = GO.UD;
				ud.data.conf.adsTodayPlayCount += 1;
				ud.Modify = true;

				var options = new ShowOptions { resultCallback = HandleShowResult };
				Advertisement.Show("rewardedVideo", options);
				return true;
			} else {
				GO.GC.ShowWarning(GameController.Warning.ErrorUnityAdsCount);
				return false;
			}
		} else {
			GO.GC.ShowWarning(GameController.Warning.ErrorUnityAds);
			return false;
		}
	}
	/// <summary>
	/// 広告再生のステート
	/// </summary>
	private void _OnNone()
	{
		// Moving to Check at once makes this run only once, because _OnUpdate has no Check case;
		// the coroutine is started by name.
		GO.IsNoTitleBack = false;
		m_state = State.Check;
		StartCoroutine("_AdsReadyCheck");
	}
	/// <summary>
	/// 広告再生準備が整うまでの待機時間.
	/// </summary>
	/// <returns></returns>
	IEnumerator _AdsReadyCheck()
	{
		// The first check happens 1.5 seconds after entry. Setting Open and Visible here lets
		// _OnOpen run on the next title frame.
		while (m_state == State.Check) {
			yield return new WaitForSeconds(1.5f);
			// 初期化を完了しているかチェック
			if (Advertisement.isInitialized) {
				m_state = State.Open;
				Visible = true;
				break;
			}
		}
	}
	/// <summary>
	/// オープンアニメーション開始
	/// </summary>
	private void _OnOpen()
	{
		// The slide and the fade start together; only the fade callback moves the state on, to
		// Idle.
		_MoveButton(true);
		m_state = State.Move;
		base.FadeIn(() => {
			m_state = State.Idle;
		});
	}
	/// <summary>
	/// クロースアニメーション開始
	/// </summary>
	private void _OnClose()
	{
		// This mirrors _OnOpen: the button slides down to -80, fades out, and its callback returns
		// the state to None.
		_MoveButton(false);
		m_state = State.Move;
		base.FadeOut(() => {
			m_state = State.None;
			Visible = false;
		});
	}
	/// <summary>
	/// 動画再生
	/// </summary>
	private void _OnVideo()
	{
		// 動画再生開始後はコインを取るのは不可能にする
		_MoveButton(false);
		// The state stays at Move and the fade callback only hides the button, so the next change
		// comes from HandleShowResult or the modal callback.
		m_state = State.Move;
		base.FadeOut(() => {
			Visible = false;
		});
	}
	/// <summary>
	/// 動画再生できなかった場合の処理
	/// </summary>
	private void _OnWarning()
	{
		// Once the warning is gone, None restarts the ad-ready check.
		if (GO.GC.IsWarning == false) {
			m_state = State.None;
		}
	}
	/// <summary>
	/// ボタンを表示、非表示させる
	/// </summary>
	private void _MoveButton(bool isShow)
	{
		// Both directions tween the local y over 1 second: to 0 when showing and to -80 when
		// hiding.
		if (isShow == true) {
			iTween.MoveTo(this.gameObject,
				iTween.Hash(
					"islocal",		true,
					"y",			0.0f,
					"time",			1.0f
			));
		} else {
			iTween.MoveTo(this.gameObject,
				iTween.Hash(
					"islocal",		true,
					"y",			-80.0f,
					"time",			1.0f
			));
		}
	}
	 //===========================================================================.
    // 動画再生処理関連.
    //===========================================================================.
	private void HandleShowResult(ShowResult result)
	{
		switch (result) {
		// Finished and Skipped both grant the reward; Failed and any other result show the ads
		// warning and park the button in Warning.
		case ShowResult.Finished:
			GetReward();
			break;
		case ShowResult.Skipped:
			// わざと最後まで見ないようにしている人がいたら怖いのでStatusに関わらず付与とさせていただきます。
			GetReward();
			break;
		case ShowResult.Failed:
			GO.GC.ShowWarning(GameController.Warning.ErrorUnityAds);
			// ワーニングを表示させ、それが表示されている間待機させる
			m_state = State.Warning;
			break;
		default:
			GO.GC.ShowWarning(GameController.Warning.ErrorUnityAds);
			// ワーニングを表示させ、それが表示されている間待機させる
			m_state = State.Warning;
			break;
		}
	}
	private void GetReward()
	{
		// Loaded from Resources each time the reward is granted. The modal's result callback
		// decides the next state.
		GameObject goCoinGet = GameObject.Instantiate(Resources.Load<GameObject>("Data/NGUI/Prefabs/00_common/CoinGetModal"));
		var modal = goCoinGet.GetComponent<ModalCoinGet>();
		modal.Coin = 1000;
		modal.SetResultCallback(_ModalCoinGetResult);
		// コイン付与
		GO.UD.AddCoin(modal.Coin);
		// This requires an active object named "MainHeader". Its Coin setter only sets the target,
		// so the header counts up to the new total.
		GameObject.Find("MainHeader").GetComponent<MainHeader>().Coin = GO.UD.Coin;
		GO.UD.SaveData();
	}
	/// <summary>
	/// その日の広告表示回数が20回を超えてないかチェック
	/// </summary>
	/// <returns><c>true</c>, if check daily show count was ised, <c>false</c> otherwise.</returns>
	private bool _IsCheckDailyShowCount()
	{
		// 広告表示回数制限チェック
		UserData ud = GO.UD;
		// The day key is today's local midnight converted to UTC Unix time. A different key resets
		// the count to 0.
		long now_unix_time = GameUtility.dateTimeToUnixTime(DateTime.Today.ToUniversalTime());
		if (now_unix_time != ud.data.conf.adsLastCheckTime) {
			// 日にちが違ったのでリセットする
			ud.data.conf.adsLastCheckTime = now_unix_time;
			ud.data.conf.adsTodayPlayCount = 0;
			ud.Modify = true;
		}

		// 再生回数が20回を超えてないか
		if (ud.data.conf.adsTodayPlayCount >= 20) {
			return false;
		} else {
			return true;
		}
	}
	/// <summary>
	/// モーダル閉じた後の反応
	/// </summary>
	/// <param name="i_base">モーダル.</param>
	/// <param name="i_resultNo">モーダルボタン押下アクションのリザルト</param>
	private void _ModalCoinGetResult(ModalBase i_base, Int32 i_resultNo)
	{
		// Cancel returns to None, which restarts the ready check. On Retry, a video that plays
		// leaves m_state as it is; one that cannot play goes to Warning.
		switch ((ModalCoinGet.ResultNo)i_resultNo) {
		case ModalCoinGet.ResultNo.Cancel : // 閉ボタン
			// 初期化は完了しているので、ButtonStatusはIdle状態になる
			m_state = State.None;
			break;
		case ModalCoinGet.ResultNo.Retry : // 再表示
			if (!_showVideo()) {
				GO.IsNoTitleBack = true;
				// ワーニング表示させたいのでWarning状態に設定
				m_state = State.Warning;
			}
			break;
		default :
			break;
		}
	}
}
