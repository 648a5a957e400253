/*
 * Holds the player's save data on a Unity component. The data is loaded from PlayerPrefs on Awake
 * and written back only when it has been marked as modified. Load chooses between fresh initial
 * data and the stored copy by comparing a stored version float with the current save version. Coin
 * and bait changes go through members that clamp values, update lifetime statistics and set
 * Modify. Setting Modify also resets the cached placed and owned counts.
 */
using System;
using UnityEngine;
using UniLinq;

namespace Game {
	[Serializable]
	public class UserData : MonoBehaviour {
		const float SAVE_VERSOIN = SaveVersionTypes.Current;
		[SerializeField]
		public float version;
		public SaveData data;

		[SerializeField]
		private bool isModify;

		[SerializeField]
		private bool isLock;

		/// <summary>
		/// A value of -1 means the count is not computed yet; setting Modify to true resets both
		/// counts to -1.
		/// </summary>
		[SerializeField]
		private int m_numObjects = -1;// 設置している遊び相手
		[SerializeField]
		private int m_numHaving = -1;// 所持遊び相手

		public UserData() {
		}

		public enum PurchaserStateNo {
			NonInitialize = 0,
			Succeed,
			PurchasingUnavailable,
			InitializeFailed,
		}

		[SerializeField]
		public PurchaserStateNo PurchaserState {
			get;set;
		}

		/**
	 * 起動時
	 */
		private void Awake() {
			Load();

		}

		/// <summary>
		/// A missing version or a different version gives fresh data, and a matching version whose
		/// data fails to load also falls back to fresh data. The saves at the end write the data
		/// only when Modify was set, either by SetInitData or by the iPhone branch in LoadData.
		/// </summary>
		public void Load() {
			if( !LoadVersion() ) {
				// 無い場合初期データ
				SetInitData();
			} else  if(version != SAVE_VERSOIN) {
				// バージョンによって初期化
				SetInitData();
				version = SAVE_VERSOIN;
			} else {
				// バージョンが正しい場合
				if(!LoadData()){
					// セーブデータが壊れている
					DebugUtility.Assert(false,"セーブデータが壊れてます");
					SetInitData();
				}
			}
			SaveVersion();
			SaveData();
		}

		public bool LoadVersion(){
			version = PlayerPrefs.GetFloat("VERSION",0f);
			// GetFloat returns 0 when VERSION is missing, so 0 also means there is no save.
			return version == 0f ? false:true;
		}

		public void SaveVersion(){
			PlayerPrefs.SetFloat("VERSION",version);
		}

		//========================================================
		//	指定UserData
		//========================================================
		public bool Modify {
			get { 
				return isModify; 
			}
			set {
				isModify = value;
				if(isModify) {
					m_numObjects = -1;
					m_numHaving = -1;
				}
			}
		}

		public bool Lock {
			get { 
				return isLock;
			}
			set {
				isLock = value;
			}
		}


		//========================================================
		//	ユーザーデータ
		//========================================================
		public bool LoadData(){
			data = FileController.Load<SaveData>("GalneNexData");
			// On iPhone a loaded save has isRestoreData cleared and is marked modified, so the
			// following SaveData writes the change back.
			if(data != null && Application.platform == RuntimePlatform.IPhonePlayer) {
				data.conf.isRestoreData = false;
				Modify = true;
			}
			return (data == null) ? false:true;
		}
		
		public bool LoadChangeVersion() {
			// 無い場合初期データ
			SetInitData();
			// SetInitData always assigns data, so this returns true.
			return (data == null) ? false:true;
		}

		public bool SaveData() {
			// Returns false without writing when nothing is modified or a save is already in
			// progress. Lock surrounds the write so that a nested call made during it returns
			// early.
			if(Modify){
				// １フレ内の保存を避ける
				if(Lock){
					return false;
				}

				Lock = true;

				// 必要な時間を加算
				long value = GameUtility.getNowUT();
				// playTime holds the time of the last save, and the gap since then is added to the
				// total. For example, playTime 1000 and now 1060 adds 60 and sets playTime to
				// 1060.
				long oldtime = data.game.playTime;
				data.game.playTime = value;
				data.game.lib.totalPlayTime += value - oldtime;

				var ret = FileController.Save("GalneNexData",data);
				DebugUtility.Assert(ret,"セーブできませんでした。");
				// Modify is cleared even when the save returned false, so the data is not written
				// again until the next change.
				Modify = false;
				Lock = false;
				return ret;
			}
			return false;
		}

		public void saveDelete() {
			// This removes every PlayerPrefs key, including VERSION, so the next Load builds
			// initial data.
			PlayerPrefs.DeleteAll();
		}

		public void Flush() {
			PlayerPrefs.Save();
		}

		private void SetInitData() {
			// Builds a complete new save. It depends on the unit master from the GlobalObjects
			// singleton being available.
			DebugUtility.Log("SetInitData");
			data 			= new SaveData();
			data.accountID 	= "new Game";
		
			data.conf						= new SaveData.UserConfig();
			data.conf.volumeBgm				= 1f;
			data.conf.volumeSe				= 1f;
			data.conf.isAlertAnimalZero		= true;
			data.conf.isAlertAnimalMax 		= true;
			data.conf.isRestoreData			= Application.platform != RuntimePlatform.IPhonePlayer;
			data.conf.isUnlockAnimals		= false;
			data.conf.adsLastCheckTime		= 0L;
			data.conf.adsTodayPlayCount 	= 0L;
			data.conf.menuLayoutType 		= 0;

			var nowTime						= GameUtility.getNowUT();
			data.game 						= new SaveData.UserGame();
			data.game.firstTime				= nowTime;
			data.game.playTime				= data.game.firstTime;
			data.game.lib					= new SaveData.UserGame.Library();
			data.game.coin					= 0;
			data.game.bait					= 5000;

			// 最大、最小を記録しているので、
			// スタート時に設定する
			data.game.tcBaitZero			= data.game.bait != 0 ? 0 : nowTime;
			data.game.tcAnimalZero			= nowTime - (60 + 30);
			data.game.tcAnimalMax			= 0;

			// Coin starts at 0, so this also sets totalCoin and maxCoin to 4000.
			AddCoin(4000);
			// 生き物データ
			UnitMaster unitMaster 		= SingletonMonoBehaviour<GlobalObjects>.Instance.UM;
			var count 					= unitMaster.GetCount();
			// One info entry per unit master entry, with ofs set to the entry's index.
			data.game.userUnitInfo 		= new SaveData.UserUnitInfo[count];
			unitMaster.Foreach((int _i,AssetUnitMaster.Data _x) => {
				data.game.userUnitInfo[_i] 			= new SaveData.UserUnitInfo();
				var d        = data.game.userUnitInfo[_i];
				d.unitId = _x.unitId;
				d.ofs = _i;
				d.unlocked          = false;
				d.have = _x.isHave;
				
			});
			
			// A fixed pool of 200 slots, which GetPutCount, GetAliveCount and GetUnitDataEmpty
			// scan.
			data.game.userUnitData	= new SaveData.UserUnitData[200];
			for( int i=0; i<200;++i) {
				data.game.userUnitData[i] = new SaveData.UserUnitData();
			}
			
			
			version = SAVE_VERSOIN;

			Modify = true;
		}

		public void AddCoin(int i_coin){
			// A negative amount is passed on to SubCoin, and zero changes nothing and leaves
			// Modify as it is.
			if(i_coin < 0) {
				// マイナスだったらsubCoin
				SubCoin(-i_coin);
				return;
			} else if(i_coin == 0){
				// ヌルだったら数値が変化しないので何もしない
				return;
			}
			// totalCoin gets the full amount even when the balance is capped. For example, coin
			// 99999990 plus 20 ends at 99999999, while totalCoin still grows by 20.
			data.game.lib.totalCoin += i_coin;

			data.game.coin 			+= i_coin;
			if(data.game.coin > 99999999) {
				data.game.coin = 99999999;
			} 

			if(data.game.coin > data.game.lib.maxCoin) {
				data.game.lib.maxCoin = data.game.coin;
			} 
			Modify 				= true;
		}

		public void SubCoin(int i_coin){
			// Zero or a negative amount goes to AddCoin with the sign flipped, so SubCoin(0)
			// changes nothing.
			if(i_coin <= 0) {
				AddCoin(-i_coin);
				return;
			}

			data.game.coin 			-= i_coin;
			// The balance stops at 0; lifetime totals are not reduced.
			if(data.game.coin < 0) {
				data.game.coin = 0;
			} 
			Modify 				= true;
		}

		public int Coin {
			get {
				return data.game.coin;
			}
			set {
				// Works through the difference from the current balance. For example, setting 100
				// while coin is 250 calls AddCoin(-150), which then calls SubCoin(150).
				AddCoin(value - data.game.coin);
			}
		}

		public int Bait {
			get {
				return data.game.bait;
			}
			set {
				var bait 		= value;
				// Bait is kept between 0 and 5000.
				if(bait > 5000){
					bait = 5000;
				} else if(bait < 0) {
					bait = 0;

				}
				
				//////////////////
				// tcBaitZeroの制御
				if(bait != data.game.bait) {
					if(bait > 0 && data.game.tcBaitZero > 0) {
						data.game.tcBaitZero = 0;
					} else if(bait == 0 && data.game.tcBaitZero == 0) {
						data.game.tcBaitZero = GameUtility.getNowUT();
					}
					data.game.bait 		= bait;
					Modify 				= true;
				}
			}
		}


		/**
		 * 設置されている数を取得
		 */ 
		public int GetPutCount() {
			if(m_numObjects < 0) {
				m_numObjects = data.game.userUnitData.Count(_p => {
					return _p.ofs >=0;
				});
			}
			return m_numObjects;
		}

		/**
		 * 生きている数を取得
		 */ 
		public int GetAliveCount() {
			// This count is not cached. It is recomputed on every call and counts placed slots
			// whose state is below Dead.
			return data.game.userUnitData.Count(_p => {
				return _p.ofs >=0 &&  _p.state < (int)Unit.State.Dead;
			});
		}

		/**
		 * 所持している数を取得
		 */ 
		public int GetHaveAnimalCount() {
			if(m_numHaving < 0) {
				m_numHaving = data.game.userUnitInfo.Count(_p => {
					// unit_0001 is left out of the owned count.
					return _p.have == true && _p.unitId != "unit_0001";
				});
			}
			return m_numHaving;
		}

		/**
		 * ユーザー情報を取得
		 */ 
		public SaveData.UserUnitInfo GetUnitInfo(string i_unitId) {
			return data.game.userUnitInfo.FirstOrDefault(_p=>_p.unitId == i_unitId);
		}

		/**
		 * ユーザー情報を取得
		 */ 
		public SaveData.UserUnitInfo GetUnitInfo(SaveData.UserUnitData i_UnitData) {
			// Uses ofs directly as an index, so the slot passed in must be placed (ofs 0 or
			// higher).
			return data.game.userUnitInfo[i_UnitData.ofs];
		}

		/**
		 * 空きユニットデータを取得
		 */ 
		public SaveData.UserUnitData GetUnitDataEmpty() {
			// Returns null when every slot has ofs of 0 or higher.
			return data.game.userUnitData.FirstOrDefault(_p => {
				return _p.ofs < 0;
			});
		}
	}

}
