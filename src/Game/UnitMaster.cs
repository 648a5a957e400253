/*
 * Loads the per-language unit master asset from Resources, imports its entries into a table keyed
 * by unitId, and offers lookups by key, by numeric id or by unityId. Setup must run before any
 * other member, because every other member reads the table it fills. Setup also counts the entries
 * with a positive shopNumber or stockNumber and clears the cached order arrays. The total and
 * animal counts are worked out on first request and then kept. The shop and inventory order arrays
 * are built on first read by joining master entries with the player's saved unit info, then
 * sorted. SaveData holds the serializable player config, per-unit progress, placed units and game
 * totals.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Serialize;
using UniLinq;


namespace Game {

	//ユニットマスター
	public class UnitMaster {
		/// <summary>
		/// Each enumeration in this class calls Apply before GetList; GetData reads by key without
		/// it.
		/// </summary>
		private UnitMasterList m_units;		//ユニットのリスト

		/// <summary>
		/// Zero means "not counted yet", so GetCount recounts an empty master on every call.
		/// </summary>
		private int m_totalCount;			//全ユニット数
		/// <summary>
		/// Indexed by UnitConstant.Type, with zero meaning uncounted; only the Animal slot is
		/// filled here.
		/// </summary>
		private int[] m_typesCount;			//ユニットごとのカウント
		/// <summary>
		/// Upper bound for the shop array; the real length can be smaller once units without save
		/// info are dropped.
		/// </summary>
		private int m_shopOrderCount;		//ショップリスト用ユニット数
		private int m_inventoryOrderCount;	//インベントリリスト用ユニット数

		public UnitMaster() {
		}

		//セットアップ
		public void Setup() {
			//マスターファイル
			AssetUnitMaster o_master = Resources.Load("Data/Master/"+SingletonMonoBehaviour<GlobalObjects>.Instance.LangDir+"/AssetUnitMaster") as AssetUnitMaster;
			DebugUtility.Assert (o_master != null, "AssetUnitMaster が nullです");

			//データの取り込み
			m_units = new UnitMasterList ();
			m_units.Import (o_master);

			//データ数を調査
			m_totalCount = 0;
			m_typesCount = new int[(int)UnitConstant.Type.Num];
			for(int _i=0; _i<(int)UnitConstant.Type.Num; _i++) {
				m_typesCount[_i] = 0;
			}

			int _count_shopItems = 0;
			int _count_inventoryItems = 0;

			//種類と数を調査
			Foreach((_i, _x)=>{
				//数
				if(_x.shopNumber>0) {
					_count_shopItems++;
				}
				if(_x.stockNumber>0) {
					_count_inventoryItems++;
				}
			});
			
			//数を記録
			m_shopOrderCount = _count_shopItems;
			m_inventoryOrderCount = _count_inventoryItems;

			// Clearing the caches makes the next read of either order property rebuild from the
			// newly imported data.
			m_shopOrder = null;
			m_inventoryOrder = null;
		}

		// キーからデータを拾ってくる
		public AssetUnitMaster.Data GetData(string i_key)
		{
            return m_units.GetValue(i_key);
		}

		//IDでデータを拾ってくる
		public AssetUnitMaster.Data GetDataFromId(int i_id) {
			// The id is zero-padded to at least four digits: 7 gives "unit_0007", while 12345
			// gives "unit_12345".
			return GetData (string.Format ("unit_{0:D4}", i_id));
		}

		//unityIDでデータを拾ってくる
		public AssetUnitMaster.Data GetDataFromUnityID(string i_id) {
			// Linear scan in list order; the first unityId match is returned, or null if none
			// matches.
			m_units.Apply ();
			foreach(UnitMasterPair i_pair in m_units.GetList ()) {
				if(i_pair.Value.unityId == i_id) {
					return i_pair.Value;
				}
			}

			return null;
		}

		//総数を取得
		public int GetCount() {
			// Counts every entry, whatever its type.
			if (m_totalCount == 0) {
				m_units.Apply ();
				m_totalCount = m_units.GetList ().Count ();
			}
			return m_totalCount;
		}
		//動物の数を取得
		public int GetAnimalCount() {
			// A master with no animals keeps this slot at zero, so the scan repeats on each call.
			if (m_typesCount [(int)UnitConstant.Type.Animal] == 0) {
				int _count = 0;
				m_units.Apply ();
				foreach (UnitMasterPair i_pair in m_units.GetList()) {
					if (i_pair.Value.type == (int)UnitConstant.Type.Animal) {
						_count++;
					}
				}
				
				m_typesCount [(int)UnitConstant.Type.Animal] = _count;
			}
			return m_typesCount [(int)UnitConstant.Type.Animal];
		}

		//マスター内のすべてのデータに対してFor文を回す。クロージャに整理番号を渡せる
		public void Foreach(Action<int, AssetUnitMaster.Data> i_action) {
			// The index counts every entry from 0 in GetList order, not only the ones the action
			// uses.
			int _index = 0;
			m_units.Apply ();
			foreach(UnitMasterPair i_pair in m_units.GetList ()) {
				i_action( _index++, i_pair.Value );
			}
		}

		//ショップ順
		public UnitOrder[] GetOrderShopItems {
			get { 
				// Built only once, so later changes to save data are not reflected until Setup
				// clears the cache.
				if (m_shopOrder == null) {
					UserData _UD = SingletonMonoBehaviour<GlobalObjects>.Instance.UD;
					
					//都合上ソートしておく
					m_shopOrder = new UnitOrder[m_shopOrderCount];
					// The array starts at the size counted in Setup, and _index tracks how many
					// slots were really filled.
					int _index = 0;
					Foreach ((_i, _x) => {
						if (_x.shopNumber > 0) {
							SaveData.UserUnitInfo _UnitInfo = _UD.GetUnitInfo (_x.unitId);	//UD持ってきてセーブデーターからバージョンを取ってくる
							if (_UnitInfo != null) {
								m_shopOrder[_index] = new UnitOrder ();
								m_shopOrder [_index].unitId = _x.unitId;
								m_shopOrder [_index].order = _x.shopNumber;
								// ofs comes from the save data, not the master, so the sort needs
								// the user data to be loaded.
								m_shopOrder [_index].ofs = _UnitInfo.ofs;
								_index++;
							}
						}
					});
					// A shop unit with no save info is left out. Sorts by shopNumber, then unitId on ties.
					Array.Resize (ref m_shopOrder, _index);
					Array.Sort (m_shopOrder, _OrderCompare);
				}
				return m_shopOrder;
			}
		}

		//インベントリ用
		public UnitOrder[] GetOrderInventoryItems {
			get { 
				if (m_inventoryOrder == null) {
					UserData _UD = SingletonMonoBehaviour<GlobalObjects>.Instance.UD;
					
					//都合上ソートしておく
					m_inventoryOrder = new UnitOrder[m_inventoryOrderCount];
					int _index = 0;
					// Same build as the shop order, but it selects and orders by stockNumber.
					Foreach ((_i, _x) => {
						if (_x.stockNumber > 0) {
							SaveData.UserUnitInfo _UnitInfo = _UD.GetUnitInfo (_x.unitId);	//UD持ってきてセーブデーターからバージョンを取ってくる
							if (_UnitInfo != null) {
								m_inventoryOrder[_index] = new UnitOrder ();
								m_inventoryOrder [_index].unitId = _x.unitId;
								m_inventoryOrder [_index].order = _x.stockNumber;
								m_inventoryOrder [_index].ofs = _UnitInfo.ofs;
								_index++;
							}
						}
					});
					// Trims the slots left empty by units that have no save info.
					Array.Resize (ref m_inventoryOrder, _index);
					Array.Sort (m_inventoryOrder, _OrderCompare);
				}
				return m_inventoryOrder;
			}
		}

		private UnitOrder[] m_shopOrder;
		private UnitOrder[] m_inventoryOrder;
		
		
		//順番の構造体
		public class UnitOrder {
			public string unitId;		//ユニットのUnitID
			public int order;			//並び順
			public int ofs;				//並び順（旧）


		}
		
		
		//オーダーソート
		private static int _OrderCompare(UnitOrder i_a, UnitOrder i_b) {
			// Ascending by order; for example, orders 3 and 1 give 2, so the unit with order 1
			// comes first, and equal orders fall back to the unitId string comparison.
			if(i_a.order==i_b.order) {
				return String.Compare(i_a.unitId, i_b.unitId);
			}else{
				return i_a.order - i_b.order;
			}
		}
	}

	// ユニットマスターデータ
	public class UnitMasterList : TableBase<string, AssetUnitMaster.Data, UnitMasterPair> {

		public void Import(AssetUnitMaster i_unitMaster) {
			List<AssetUnitMaster.Data> list = i_unitMaster.GetList ();
			list.ForEach (x => {
				this.SetValue (x.unitId, x);
			});
		}

	}
	// ユニットマスターデータキーペア
	public class UnitMasterPair : KeyAndValue<string, AssetUnitMaster.Data> {

	}

    /// <summary>
    /// Serializable containers for persisted state; the constructors set defaults such as ofs -1
    /// and zeroed counters.
    /// </summary>
    [System.Serializable]
    public class SaveData
	{
        // ユーザー設定
        [System.Serializable]
        public class UserConfig {
			public float volumeBgm;
			public float volumeSe;
            public bool isPushNotification;
            public bool isAlertAnimalZero;
            public bool isAlertAnimalMax;
            public bool isRestoreData;
            public bool isUnlockAnimals;	//全ての動物を解除
            public byte menuLayoutType;     // データの判別に使用
			public long adsLastCheckTime;	//広告チェック時間（PlayerPrefとの合わせ）
			public long adsTodayPlayCount;	//広告再生回数（本日分）
        }

        // ユニットセーブデータ
        [System.Serializable]
        public class UserUnitInfo {
            public string unitId;
            public int ofs;         //並び順（バージョンID）
            public bool unlocked;   //解除フラグ（+新フラグ）
            public bool have;       //持ってるフラグ
            public long putStartTime;
            public long nextUpTime;
            public int nowCount;    //置くための相対数
            public int aliveCount;  //置かれてる数
            public Library lib;     //ライブラリ情報

			public UserUnitInfo() {
				// -1 marks a unit that has no order assigned yet.
				ofs = -1;
				unlocked = false;
				putStartTime = 0;
				nextUpTime = 0;
				nowCount = 0;
				aliveCount = 0;
				// Library is created here so its counters can be incremented without a null check.
				lib = new Library ();
				lib.allCounts = 0;
				lib.meatCounts = 0;
				lib.deathCounts = 0;
			}

            // ライブラリデータ
			[System.Serializable]
			public class Library {
				public int allCounts;   //設置した数の累積
				public int meatCounts;  //ごはんもらった数
				public int deathCounts; //死んだ数
			}
		}

		// ユニットデータ
		[System.Serializable]
		public class UserUnitData {
			public int ofs;			//SaveData.UserUnitInfo.ofs のIndexのかたちにしておく
			public int state;		//(bit0:餌をもらったフラグ。bit1:死んだフラグ)
			public long eatTime;	//ごはんもらった時間
			public long deathTime;	//死んだ時間
			public float x;			//設置位置
			public float y;

			public UserUnitData() {
				ofs = -1;
				state = 0;
				eatTime = 0;
				deathTime = 0;
				x = 0.0f;
				y = 0.0f;
			}
		}

        // ゲームセーブデータ
		[System.Serializable]
		public class UserGame {
            public long firstTime;  // 初回プレイ時間
			public long playTime; // 遊んだ時間
			public long tcAnimalZero; //動物ゼロ
			public long tcAnimalMax;  //動物MAX
			public long tcBaitZero;		//えさ残量ゼロ
			public int coin;		//コインの残量
			public int bait;		//えさの残量
			public Library lib;         //ライブラリ管理（たす、ひく）
			public UserUnitInfo[] userUnitInfo;
			public UserUnitData[] userUnitData;


			//ライブラリ
			[System.Serializable]
			public class Library {
				public long totalCoin;		    // 獲得したコイン
				public long maxCoin;            // 最大で持っていた数
                public long totalPlayTime;      // 合計プレイ時間

				/// <summary>
				/// All totals start at zero for a new game.
				/// </summary>
				public Library() {
					totalCoin = 0;
					maxCoin = 0;
					totalPlayTime = 0;
				}
			}
		}

		public string accountID;        // プレイヤーID
		public UserConfig conf;         // 個人用設定
		public UserGame game;           // ゲームプレイ中データ

		public SaveData() {}
	}
}
