/*
 * Keeps one persistent root object that serves shared game services across scene loads. Master
 * data, messages and textures are built and set up on first access, while user data, the game
 * controller, the sound players and the purchaser are looked up under this object by child name on
 * first access and cached. Prefabs are loaded from Resources once per enum slot and kept in an
 * array. ChangeScene chains a fade-out, modal cleanup, the scene load and a fade-in through
 * FadeCamera callbacks. The system language is read once and picks the jp or en data folder.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace Game
{
	// 基本の呼び出し方
	// SingletonMonoBehaviour<GlobalObjects>.Instance.

	public class GlobalObjects : SingletonMonoBehaviour<GlobalObjects> {
		public enum GamePrefab {
			pfImMeat,         //!< Im用肉プレファブ
			pfImCoin,         //!< Im用コインプレファブ
			pfCoin,           //!< コイン取得エフェクト
			pfSmoke,          //!< (破棄予定)回復のモクモク
			pfModalBack,      //!< 半透明アルファ
			pfWarningModal,   //!< 警告モーダル
			pfThumbnail,      //!< 正方形サムネイル
			/// <summary>
			/// Not a prefab: its value is the count of the entries above and sizes the cache array
			/// in GetClonePrefab, so new prefabs must be added before it.
			/// </summary>
			pfMaxNum
		};

		public Texture fadeMaskTexture;	       // フェード用テクスチャ
		public float fadeoutTime = 1.4f;

		// Imプレファブ用
		public enum ImType
		{
			None = 0,
			Meat = 1,
			Coin = 2,
		};

		// 各種初期化終わったかどうか
		public bool IsTitleDisp {
			get;
			set;
		}

		// 戻れないタイトルか
		public bool IsNoTitleBack {
			get;
			set;
		}

        //!< IAP情報初回ゲット成功フラグ
        public bool IsPurchaserCheck {
            get;
            set;
        }

		// 初期化
		protected void Awake()
		{
			// When CheckInstance reports false, the object destroys itself and returns before
			// DontDestroyOnLoad and the flag resets, so the surviving instance keeps its state.
			if( CheckInstance() == false )
			{
				Destroy( gameObject );
				return;
			}
			DontDestroyOnLoad( gameObject );

			// 一応
			IsTitleDisp = false;
			IsNoTitleBack = false;
            IsPurchaserCheck = false;
		}

		// フェード用マスクを設定して初期化完了にする
		void Start(){
			SingletonMonoBehaviour<FadeCamera>.Instance.UpdateMaskTexture( fadeMaskTexture );
			// Set only after the mask is handed to FadeCamera, so Initialize stays false until
			// this object's Start has run.
			m_isInitialize = true;
		}

		// 初期化終わったか調べる関数
		public bool Initialize {
			get {return m_isInitialize;}
		}


		// Prefab取得メソッド(初回のみ読み込み)
		public GameObject GetClonePrefab(GamePrefab i_prefabNo)
		{
			// The array is created on the first call with one slot per enum entry; each slot stays
			// null until it is first requested.
			if (m_prefabs == null)
				m_prefabs = new GameObject[(int)GamePrefab.pfMaxNum];

			DebugUtility.Assert((int)i_prefabNo >= 0 && (int)i_prefabNo < (int)GamePrefab.pfMaxNum, "指定プレファブ番号が間違ってます");
			int pfNo = (int)i_prefabNo;

			// Only an empty slot triggers a load, so each prefab is loaded once and later calls
			// return the cached reference; a path Resources cannot load leaves the slot null, so
			// the next call tries again and null is returned.
			if (m_prefabs[pfNo] == null) {
				switch(i_prefabNo)
				{
				// Im用プレファブ
				case GamePrefab.pfImMeat:
					m_prefabs[pfNo] = Resources.Load<GameObject>("Prefabs/Meat00");
					break;

				// Im用コインプレファブ
				case GamePrefab.pfImCoin:
					m_prefabs[pfNo] = Resources.Load<GameObject>("Prefabs/Meat01");
					break;

				// コイン取得プレファブ
				case GamePrefab.pfCoin:
					m_prefabs[pfNo] = Resources.Load<GameObject>("Prefabs/CoinEffect");
					break;

				// 回復プレファブ(回復前の煙)
				case GamePrefab.pfSmoke:		//!< (破棄予定)回復のモクモク
					m_prefabs[pfNo] = Resources.Load<GameObject>("Prefabs/Effect/FX_smoke");
					break;

				// 半透明アルファ
				case GamePrefab.pfModalBack:
					m_prefabs[pfNo] = Resources.Load<GameObject>("Prefabs/Back");
					break;

				case GamePrefab.pfWarningModal:
					m_prefabs[pfNo] = Resources.Load<GameObject>("Data/NGUI/Prefabs/00_common/WarningModal00");
					break;

				// サムネイル
				case GamePrefab.pfThumbnail:
					m_prefabs[pfNo] = Resources.Load<GameObject>("Prefabs/Thumbnail");
					break;
				}
			}

			return m_prefabs[pfNo];
		}

		// シーン変更
		public void ChangeScene(string i_nextSceneName, Action i_action = null)
		{
			// The scene switch runs inside the fade-out callback, so the screen is covered before
			// the old scene goes; the fade-in then starts, and i_action is handed to FadeIn.
			SingletonMonoBehaviour<FadeCamera>.Instance.FadeOut(fadeoutTime,
				()=>{
					// The environment half-volume is reset and all modals are cleared while the
					// screen is dark, because ModalBase keeps its modal list and backdrop in
					// statics that would otherwise outlive the scene.
					BGM.EnvHalfVlume = false;

					// シーン切替で必ずモーダルは消す
					ModalBase.ClearModalInstance();

					SceneManager.LoadScene(i_nextSceneName);
					SingletonMonoBehaviour<FadeCamera>.Instance.FadeIn(fadeoutTime, i_action);
				}
			);
		}

		// GameControllerのActive切り替え
		public void ActiveGameController(bool i_isActive, SceneBase i_sceneBase, bool i_isCoroutine = true)
		{
			if (i_sceneBase != null)
			{
			}
			// Coroutine mode is set before activation; on deactivation ActiveScene becomes null
			// whatever scene is passed.
			GC.IsCoroutine = i_isCoroutine;
			GC.gameObject.SetActive(i_isActive);
			GC.ActiveScene = i_isActive ? i_sceneBase : null;
		}


		// 使用言語取得
		private GlobalObjects.LanguageType languageType = GlobalObjects.LanguageType.None;

		public GlobalObjects.LanguageType LangType {
			get {
				// None means not read yet: the first access caches JaJP for a Japanese system
				// language and Eng for any other, so later changes to the system language are not
				// picked up.
				if(languageType == GlobalObjects.LanguageType.None) {
					languageType = Application.systemLanguage == SystemLanguage.Japanese ? LanguageType.JaJP : LanguageType.Eng;
				}
				return languageType;
			}
		}

		// 直下ディレクトリ取得
		public string LangDir {
			get {
				// Folder name used in Resources paths, as in Data/Master/jp/AssetMessageGame.
				return LangType == GlobalObjects.LanguageType.JaJP ? "jp" : "en";
			}
		}

		public enum LanguageType {
			None = -1,
			JaJP = 0,
			Eng = 1,
		};

		// メッセージマスター取得
		private MessageData m_MessageData = null;
		public MessageData MsgMaster {
			get {
				// Created and set up on first access only, so the cached tables keep the language
				// that was in effect at that moment.
				if ( m_MessageData == null ) {
					m_MessageData = new MessageData();
					m_MessageData.Setup();
				}
				return m_MessageData;
			}
		}

		// テクスチャマネージャー
		private TextureManager m_TextureManager = null;
		public TextureManager TexMan {
			get {
				if ( m_TextureManager == null ) {
					m_TextureManager = new TextureManager();
					m_TextureManager.Setup();
				}
				return m_TextureManager;
			}
		}

		// ユニットマスター
		private UnitMaster m_UnitMaster = null;
		public UnitMaster UM {
			get {
				if ( m_UnitMaster == null ) {
					m_UnitMaster = new UnitMaster();
					m_UnitMaster.Setup();
				}
				return m_UnitMaster;
			}
		}

		// ガチャマスター
		private GachaMaster m_GachaMaster = null;
		public GachaMaster Gacha {
			get {
				if ( m_GachaMaster == null ) {
					m_GachaMaster = new GachaMaster();
					m_GachaMaster.Setup();
				}
				return m_GachaMaster;
			}
		}
		// ユーザデータマスター
		private UserData		m_UserData		= null;
		public UserData UD	{
			get{
				if( m_UserData == null )
				{
					// The component is searched for under this object by child name on first
					// access and cached; if the lookup gives null, the field stays null and the
					// search runs again on the next access.
					m_UserData = GameExtention.GetFindChildAndComponent<UserData>(gameObject, "UserData");
				}
				return m_UserData;
			}
		}

		// ゲームコントローラーのゲットメソッド
		private GameController m_GameController    = null;
		public GameController GC {
			get {
				if(m_GameController == null)
				{
					m_GameController = GameExtention.GetFindChildAndComponent<GameController>(gameObject, "GameController");
				}
				return m_GameController;
			}		
		}

		// BGMクラスのゲットメソッド
		private PlaySoundBgm m_playSoundBgm    = null;
		public PlaySoundBgm BGM {
			get {
				if(m_playSoundBgm == null)
				{
					m_playSoundBgm = GameExtention.GetFindChildAndComponent<PlaySoundBgm>(gameObject, "BGM");
				}
				return m_playSoundBgm;
			}		
		}

		// SEクラスのゲットメソッド
		private PlaySoundSe m_playSoundSe    = null;
		public PlaySoundSe SE {
			get {
				if(m_playSoundSe == null)
				{
					m_playSoundSe = GameExtention.GetFindChildAndComponent<PlaySoundSe>(gameObject, "SE");
				}
				return m_playSoundSe;
			}		
		}

		// Voiceクラスのゲットメソッド
		private PlaySoundVoice m_playSoundVoice = null;
		public PlaySoundVoice VOICE {
			get {
				if(m_playSoundVoice == null)
				{
					m_playSoundVoice = GameExtention.GetFindChildAndComponent<PlaySoundVoice>(gameObject, "VOICE");
				}
				return m_playSoundVoice;
			}		
		}

		// 購入情報クラスのゲットメソッド
		private UnityIAP.Purchaser	m_purchaser		= null;
		public UnityIAP.Purchaser IapPurchaser	{
			get{
				if( m_purchaser == null )
				{
					m_purchaser = GameExtention.GetFindChildAndComponent<UnityIAP.Purchaser>(gameObject, "Purchaser");
				}
				return m_purchaser;
			}
		}

		// 初期化終わってるか
		private bool m_isInitialize;

		// プレファブ群
		private GameObject[] m_prefabs = null;
	}
}
