/*
 * Draws the header with coins, the bait gauge and the placed-unit count. _OnStart reads user data,
 * shifts the items outward on screens wider than the UIRoot ratio, and slides them in. Each frame,
 * the displayed coin and bait values step toward their targets, so assigning Coin or Bait animates
 * the labels. SetState Open or Close tweens the three items and the alpha together, and St becomes
 * Idle or None only when the alpha tween completes.
 */
using UnityEngine;

/// <summary>
/// メインヘッダー.
/// </summary>
public class MainHeader : ObjectBase
{
    //===========================================================================.
    // 定数、列挙.
    //===========================================================================.
    public enum State
    {
        None = 0,
        Open,
        Idle,
        Close,
    }
    //-------------------------------------------------------------------------
    // List以下
    private const float InMove_Time      = 0.5f;
    /// <summary>
    /// An item slides in or out over 0.5 seconds after a 0.7-second delay, starting or ending 256
    /// units from its resting x.
    /// </summary>
    private const float InMove_Delay     = 0.7f;
    private const float InMove_FromPosition = 256f;


    //===========================================================================.
    // メンバ変数.
    //===========================================================================.
    public State St { get; private set; }
    //-------------------------------------------------------------------------
    // List以下.
    private UILabel m_labelNumBait;
    private UILabel m_labelNumCoin;
    private UILabel m_labelNumUnit;
    private UISlider m_sliderBait;
    private UISprite m_sliderBar;
    /// <summary>
    /// m_coin and m_bait are targets; m_dispCoin and m_dispBait are the values drawn, and they
    /// chase the targets each frame.
    /// </summary>
    [SerializeField]private int m_coin;
    private int m_dispCoin;
    [SerializeField]private int m_baitMax;
    [SerializeField]private float m_bait;
    private float m_dispBait;
    [SerializeField]private int m_unitMax;
    [SerializeField]private int m_unitNum;
    [SerializeField]private bool m_isFarm = true;

    /// <summary>
    /// The gauge bar uses the normal colour at 22.5% and above, the danger colour below 20%, and a
    /// blend between the two in that band.
    /// </summary>
    [SerializeField]private Color m_normalColor = new Color(0.50980395f, 0.92156863f, 0.98039216f, 1.000f);    // #82EBFA
    [SerializeField]private Color m_dangerColor = new Color(1.000f, 0.47058824f, 0.29411766f, 1.000f);    // #FF784B
    //-------------------------------------------------------------------------
    // InOutAnime関連.
    private GameObject m_goAnimalCount;
    private GameObject m_goBaitGauge;
    private GameObject m_goCoin;
    private float m_posAnimalCount;
    private float m_posBaitGauge;
    private float m_posCoin;

    //-------------------------------------------------------------------------
    // コインアニメーション関連.
    private float m_animCointScale;

    //===========================================================================.
    // プロパティ.
    //===========================================================================.
    private GameObject CoinObject
    {
        get {
            // The first lookup also records the item's x, and _OnStart later overwrites that with
            // the corrected resting position.
            if(m_goCoin == null){
                m_goCoin = GameExtention.FindChild(gameObject, "Coin(009)");
                m_posCoin = m_goCoin.transform.localPosition.x;
            }
            return m_goCoin;
        }
    }
    private GameObject BaitGaugeObject
    {
        get {
            if(m_goBaitGauge == null){
                m_goBaitGauge = GameExtention.FindChild(gameObject, "BaitGauge(003)");
                m_posBaitGauge = m_goBaitGauge.transform.localPosition.x;
            }
            return m_goBaitGauge;
        }
    }
    private GameObject AnimalCountObject
    {
        get {
            if(m_goAnimalCount == null){
                m_goAnimalCount = GameExtention.FindChild(gameObject, "MaxAnimal(014)");
                m_posAnimalCount = m_goAnimalCount.transform.localPosition.x;
            }
            return m_goAnimalCount;
        }
    }
	private GameObject AdsCoinGetObject
	{
		get {
			// This property is not cached, so each access searches the children again.
			return GameExtention.FindChild(gameObject, "CoinGet");
		}
	}

    protected override void _OnAwake()
    {
        base._OnAwake();
        St = State.None;
    }
    protected override void _OnStart()
    {
        base._OnStart();

        // ラベル取得.
        m_labelNumCoin = GameExtention.GetFindChildAndComponent<UILabel>(gameObject, "txg_CmnFontA00_ar(012)");
        m_labelNumBait = GameExtention.GetFindChildAndComponent<UILabel>(gameObject, "txg_CmnFontA00_ac(005)");
        m_labelNumUnit = GameExtention.GetFindChildAndComponent<UILabel>(gameObject, "txg_CmnFontA00_ar(015)");

        GameObject goSliderBait = GameExtention.FindChild(gameObject, "sli_lr_00_g=BaitGauge(007)");
        m_sliderBait = goSliderBait.GetComponent<UISlider>();
        m_sliderBar  = GameExtention.GetFindChildAndComponent<UISprite>(goSliderBait, "spr_gauge");

        // 言語対応.
        var msg = GO.MsgMaster;
        gameObject.SetChildLabelText("txg_CmnFontA00_ac(004)", msg.GetText("KEY_header01"));
        gameObject.SetChildLabelText("txg_CmnFontA00_ar(016)", msg.GetText("KEY_header02"));

        // ユーザーデータ取得.
        Game.UserData ud = GO.UD;

        // The order matters here. UnitMax is set before UnitNum because the UnitNum assert
        // compares against it. BaitMax is set before Bait so Bait is clamped to 5000. The labels
        // are fetched first because the UnitNum setter draws one of them.
        UnitMax = 200;
        UnitNum = ud.GetPutCount();
        Coin    = ud.Coin;
        m_dispCoin = Coin;
        BaitMax = 5000;
        Bait    = ud.Bait;
        // Assigning m_dispBait here replaces whatever the BaitMax setter rescaled it to, so the
        // gauge starts at the saved value.
        m_dispBait = Bait;

        _DrawCoin();
        _DrawBait();

        // 畑で使用しない情報はここで削除しておきます。
        if( m_isFarm == false ) {
            BaitGaugeObject.SetActive(false);
            AnimalCountObject.SetActive(false);
			AdsCoinGetObject.SetActive(false);
        }

        // ヘッダー情報の座標計算.
        UIRoot uIRoot = GO.GC.ActiveScene.UI.GetComponent<UIRoot>();
        // For example, a 1136x640 root ratio (1.775) on a 2436x1125 screen (about 2.165) gives a
        // difference of about 0.39. That moves the coin, unit count and ad button about 203 units
        // in +x, and the bait gauge the same amount in -x.
        float cameraRate_root = (float)uIRoot.manualWidth / (float)uIRoot.manualHeight;
        float cameraRate_screen = (float)Screen.width/(float)Screen.height;
        float diffRate = cameraRate_screen-cameraRate_root;
        if( diffRate > 0.0f ){
			float diffWidth = diffRate*520f;
			CoinObject.transform.localPosition += new Vector3(diffWidth, 0, 0); // 左方向に消える
			AnimalCountObject.transform.localPosition += new Vector3(diffWidth, 0, 0);
			AdsCoinGetObject.transform.localPosition += new Vector3(diffWidth, 0, 0);
			BaitGaugeObject.transform.localPosition += new Vector3(-diffWidth, 0, 0); // 右方向に消える.
        }

        // 外側に揃った座標を保持しておきます。
        m_posCoin = CoinObject.transform.localPosition.x;// 外側の座標を取得しておく
        m_posAnimalCount = AnimalCountObject.transform.localPosition.x;
        m_posBaitGauge = BaitGaugeObject.transform.localPosition.x;

        SetState(State.Open);
    }
    protected override void _OnUpdate()
    {
        base._OnUpdate();
        _UpdateBait();
        _UpdateCoin();
    }
    /// <summary>
    /// ステートを変更する.
    /// </summary>
    public void SetState(State i_state)
    {
        switch (i_state)
        {
		case State.Open:
            // Open starts the bait gauge 256 units in -x and the coin and unit count 256 units in
            // +x, then eases them back. The ad button is not tweened.
            _SetInOutAnime(BaitGaugeObject,   m_posBaitGauge-InMove_FromPosition, m_posBaitGauge);
			_SetInOutAnime(CoinObject,  m_posCoin+InMove_FromPosition, m_posCoin);
			_SetInOutAnime(AnimalCountObject, m_posAnimalCount+InMove_FromPosition, m_posAnimalCount);
            iTween.ValueTo(gameObject, iTween.Hash(
                    "from",     0.0f,
                    "to",       1.0f,
                    "time",     InMove_Time,
                    "delay",    InMove_Delay,
                    "onupdate", "_valueToUpdated",
                    "oncomplete", "_valueToInFinished"
                ));
            break;

		case State.Close:
			_SetInOutAnime(BaitGaugeObject,   m_posBaitGauge, m_posBaitGauge-InMove_FromPosition);
			_SetInOutAnime(CoinObject,  m_posCoin, m_posCoin+InMove_FromPosition);
			_SetInOutAnime(AnimalCountObject, m_posAnimalCount, m_posAnimalCount+InMove_FromPosition);
            iTween.ValueTo(gameObject, iTween.Hash(
                    "from",     1.0f,
                    "to",       0.0f,
                    "time",     InMove_Time,
                    "delay",    InMove_Delay,
                    "onupdate", "_valueToUpdated",
                    "oncomplete", "_valueToOutFinished"
                ));
            break;
        }
        // St takes the requested value at once. Any value other than Open or Close is only
        // recorded, with no animation.
        St = i_state;
    }

    //===========================================================================.
    // 人数関連.
    //===========================================================================.
    /// <summary>
    /// 配置可能数を取得・設定.
    /// </summary>
    public int UnitMax
    {
        get { return m_unitMax; }
        set {
            m_unitMax = value;
            // Only a debug assertion guards the range; the value is stored regardless.
            DebugUtility.Assert(m_unitNum <= m_unitMax, "最大値の設定は、現在設定値未満にはできません");
        }
    }
    /// <summary>
    /// 配置している数を取得・設定.
    /// </summary>
    public int UnitNum
    {
        get { return m_unitNum; }
        set {
            m_unitNum = value;
            DebugUtility.Assert(m_unitNum <= m_unitMax, "最大値を超えて設定することはできません");
            _DrawUnitNum();
        }
    }

    private void _DrawUnitNum()
    {
        // A full count is drawn with the placed number in red.
        string form = UnitMax.Equals(UnitNum) ? "[FE4D40]{0}[FFFFFF]/{1}" : "{0}/{1}";
        m_labelNumUnit.text = string.Format(form, m_unitNum, m_unitMax);
    }

    //===========================================================================.
    // コイン関連.
    //===========================================================================.
    /// <summary>
    /// コインを取得・設定.
    /// </summary>
    public int Coin
    {
        get { return m_coin; }
        set {
            m_coin = value;
            // The setter only stores the target and refreshes the main menu badge; _UpdateCoin
            // moves the drawn number.
            MainMenu mainMenu = GO.GC.UIMainMenu;
            if( mainMenu != null)
            {
                GO.GC.UIMainMenu.UpdateBadge();
            }
        }
    }
    private void _UpdateCoin()
    {
        // コイン表示アニメーション.
        if (m_dispCoin != m_coin) {
            // Quarter gaps above 100 move by a quarter, gaps of 44 to 403 by 10, gaps of 4 to 43
            // by 1, and gaps under 4 snap. For example, counting from 0 to 1000 goes 250, 437, and
            // so on.
            int add = (m_coin - m_dispCoin) / 4;
            int abs = Mathf.Abs(add);
            if (abs > 100) {
                m_dispCoin += add;

            } else if (abs > 10) {
                if (0 < add) {
                    m_dispCoin += 10;
                } else {
                    m_dispCoin -= 10;
                }

            } else if (abs < 1) {
                m_dispCoin = m_coin;

            } else {
                if (0 < add) {
                    m_dispCoin += 1;
                } else {
                    m_dispCoin -= 1;
                }
            }
            _DrawCoin();
        }
        // 拡大・縮小アニメーション.
        _AnimCoinUpdated();
    }
    private void _DrawCoin()
    {
        m_labelNumCoin.text = string.Format("{0}",
                    GameUtility.CommaToNumber(m_dispCoin));
    }

    /// <summary>
    /// コインの拡大・縮小アニメーション.
    /// </summary>
    public void AnimCoin()
    {
        // Each call adds 0.2, capped at 0.5, so rapid calls build up a bigger pulse.
        m_animCointScale += 0.2f;
        if (m_animCointScale > 0.5f) {
            m_animCointScale = 0.5f;
        }
    }
    private void _AnimCoinUpdated() 
    {
        if (m_animCointScale != 0) {
            // Each frame the extra scale is multiplied by 0.42, for example 0.2, 0.084, 0.035.
            // Only the two named children get a scale of 1 plus this value.
            m_animCointScale *= 0.42f;

            Transform trans = CoinObject.transform;
            foreach (Transform trans_child in trans) {
                if (trans_child.name.Equals("spr_00_coinBG(013)")
                ||  trans_child.name.Equals("spr_00_CoinIcon(010)")) {
                        trans_child.localScale = new Vector3(1.0f+m_animCointScale,
                            1.0f+m_animCointScale, 1.0f);
                } 
            }
        }
    }


    //===========================================================================.
    // エサ関連.
    //===========================================================================.
    /// <summary>
    /// エサ補給した場合の演出.
    /// </summary>
    private void _UpdateBait()
    {
        // エサ数表示アニメーション.
        if (m_dispBait != m_bait) {
            // Half the remaining gap is added each frame, and the value snaps once that half is
            // under 0.2. For example, 1000 to 2000 goes 1500, 1750, and so on.
            float add = (m_bait - m_dispBait) / 2f;
            if (Mathf.Abs(add) < 0.2f) {
                m_dispBait = m_bait;
            } else {
                m_dispBait += add;
            }
            _DrawBait();
        }
    }
    private void _DrawBait()
    {
        m_labelNumBait.text = string.Format("{0}/{1}", (int)m_dispBait, m_baitMax);

        m_sliderBait.value = m_dispBait / m_baitMax;
        Color color = m_normalColor;
        if (m_sliderBait.value < 0.2f) {
            color = m_dangerColor;
        } else if (m_sliderBait.value < 0.225f) {
            // Multiplying by 40 maps the 0.2 to 0.225 band onto 0 to 1, so 0.2125 gives an even
            // blend.
            color = Color.Lerp(m_dangerColor, m_normalColor, (m_sliderBait.value-0.2f)*40f);
        }
        m_sliderBar.color = color;
    }
    /// <summary>
    /// エサ保有量最大値を設定.
    /// </summary>
    public int BaitMax
    {
        get { return m_baitMax; }
        set {
            // The gauge fraction is kept across a max change. For example, a display of 1000 of
            // 2000 (0.5) becomes 2500 when the max is set to 5000.
            float rate = m_dispBait / m_baitMax;
            m_baitMax = value;
            if (m_bait > m_baitMax) { m_bait = m_baitMax; }
            if (m_dispBait > m_baitMax) {
                m_dispBait = m_baitMax;
            } else {
                m_dispBait = m_baitMax*rate;
            }
        }
    }
    /// <summary>
    /// エサ保有量を設定.
    /// </summary>
    public int Bait
    {
        get { return (int)m_bait; }
        set {
            m_bait = value;
            // Values above the max are clamped, and the getter truncates the float target to int.
            if (m_bait > m_baitMax) { m_bait = m_baitMax; }
        }
    }


    //===========================================================================.
    // プライベート.
    //===========================================================================.
    private void _SetInOutAnime(GameObject i_targetObject, float i_moveFromPosX, float i_moveToPosX)
    {
        // The object jumps to the start x immediately, then tweens to the target after the delay
        // with an easeOutBack overshoot.
        Vector3 localPos = i_targetObject.transform.localPosition;
        localPos.x = i_moveFromPosX;
        i_targetObject.transform.localPosition = localPos;
        iTween.MoveTo(i_targetObject, iTween.Hash(
                    "x",         i_moveToPosX,
                    "islocal",  true,
                    "time",     InMove_Time,
					"delay",    InMove_Delay,
                    "easetype", iTween.EaseType.easeOutBack
            ));
    }
    private void _valueToUpdated(float i_value)
    {
        // Called by the ValueTo tween every step; the tweened value becomes this object's UIWidget
        // alpha.
        base.GetComponent<UIWidget>().alpha = i_value;
    }
    private void _valueToInFinished()
    {
        St = State.Idle;
    }
    private void _valueToOutFinished()
    {
        St = State.None;
    }
}
