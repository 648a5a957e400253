/*
 * Describes the save layout for version 0.32: an account id, user settings, and game state. The
 * game state holds per-unit info, a pool of unit slots and lifetime statistics. An ofs of -1 marks
 * an entry that is not placed.
 */
using System;

namespace Game.Version {

	/**
	 * 保存する情報
	 * 
	 */ 
	public class SaveData032{
		// 保存ID
		public string				accountID;		// アカウントＩＤ
		public UserConfig			conf;			// 環境設定
		public UserGame				game;			// ゲーム中の情報

		/// <summary>
		/// There is no constructor, so every setting starts at 0 or false until set by hand.
		/// </summary>
		public class UserConfig{
			public float volumeBgm;					// BGMの音量
			public float volumeSe;					// SEの音量
			
			public bool isPushNotification;			// プッシュ通知
			public bool isAlertAnimalZero;			// いきものがいない通知
			public bool isAlertAnimalMax;			// いきものがいっぱい通知
			public bool isRestoreData;				// AndroidでもRestoreサポート
			public bool isUnlockAnimals;			// isUnlockAnimalsモード
			
			public long adsLastCheckTime;			// 広告最終チェック時間
			public long adsTodayPlayCount;			// 広告当日視聴回数
		}

		[Serializable]
		public class UserUnitInfo {
			public string unitId;
			public int ofs;		// UnitData[200]のオフセット ＃≒UnitMeta[45]のオフセット。-1…未配置 0以降…配置
			public bool unlocked;				// ガチャのアンロック可否フラグ。（レア度・生死に影響を与えない）
			public bool have;					// ガチャで獲得済みかのフラグ。（レア度・生死に影響を与えない）
			public long putStartTime;		// ガチャで獲得 又は 配置を保存した時のUNIXTIME(SEC)。（次の配置が切り替わるタイミング、生死判定に使用する）
			public long nextUpTime;			// 次の配置が切り替わるタイミング。従い、服の変化にも影響を及ぼす。（putStartTimeからスタート前の放置を調整する用途）
			public int nowCount;	// 現在の個体数
			public int aliveCount;	// 初期化時は現在の個体数、繁殖時に増減

			[Serializable]
			public class Library {
				// 個体成長
				public int allCounts;			// 累計羽数。（増減しないデータ。羽数が増える都度+1するだけ。初期値1）
				public int meatCounts;			// 累計出荷数
				public int deathCounts;			// 直接生死判定で死んだ累計
			}
			public Library lib;						// 図鑑情報

			/// <summary>
			/// Creates lib here so that a new info entry never has a null Library; have keeps its
			/// default of false.
			/// </summary>
			public UserUnitInfo() {
				ofs = -1;
				unlocked = false;
				putStartTime = 0;
				nextUpTime = 0;
				nowCount = 0;
				aliveCount = 0;
				lib = new Library();
				lib.allCounts = 0;
				lib.meatCounts = 0;
				lib.deathCounts = 0;
			}

		}

		[Serializable]
		public class UserUnitData {
			public int ofs;		// UnitInfo[45]のオフセット ＃≒UnitMeta[45]のオフセット。-1…未配置 0以降…配置
			public int state;	// 生死状態。0…生存 1…死亡 2…食肉
			public long eatTime;	// 食肉状態になったタイミング。水没の経過時間判定に使用する。
			public long deathTime;	// 死亡時状態になったタイミング。
			// 描画座標
			public float x;
			public float y;
			
			public UserUnitData() {
				ofs = -1;
				state = 0;
				eatTime = 0;
				deathTime = 0;
				x = 0;
				y = 0;
			}
		}


		[Serializable]
		public class UserGame{
			public long firstTime;			// 初回起動の時間
			public long playTime;			// 最後にプレイした時間
			public long tcAnimalZero;		// 保管している生き物ゼロ時間（現在保管計算用）
			public long tcAnimalMax;		// 保管している生き物フル時間（現在保管計算用）
			public long tcBaitZero;			// し餌が無い時間
			public int coin;				// 金貨
			public int bait;				// 餌
			[Serializable]
			public class Library{
				public long totalCoin;		// 累計金貨
				public long maxCoin;		// 仮想る保持最大額
				public long totalPlayTime;	// 累計プレイ時間
				
				/// <summary>
				/// All lifetime totals start at zero.
				/// </summary>
				public Library(){
					totalCoin = 0;
					maxCoin = 0;
					totalPlayTime = 0;
				}	
			}
			/// <summary>
			/// Neither array is created by UserGame, so whoever builds it must allocate them.
			/// </summary>
			public UserUnitInfo[] userUnitInfo;
			public UserUnitData[] userUnitData;
			
			public Library lib;				// ライブラリ	
		}
	}
}
