/*
 * Runtime access to the gacha table. Setup loads the AssetGachaMaster asset from the
 * language-specific Resources folder; the other members dereference it, so Setup must run first.
 * Lottery makes a weighted draw, marks the unit as owned in the user data and saves when it is
 * newly obtained, then returns the unit ID and whether it was new. TestLottery draws without
 * touching the user data and always reports the unit as new.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;

namespace Game
{
	public class GachaMaster
	{
		public class Result
		{
			/// <summary>
			/// ユニットID
			/// </summary>
			public string UnitId { get; private set; }

			/// <summary>
			/// 新規ユニット
			/// </summary>
			public bool IsNew { get; private set; }

			/// <summary>
			/// 抽選結果の作成
			/// </summary>
			public Result(string i_unitId, bool i_isNew)
			{
				UnitId = i_unitId;
				IsNew = i_isNew;
			}	
		}
		
		AssetGachaMaster	m_gachaMaster = null; // ガチャリスト
        public void Setup(){
            if (this.m_gachaMaster == null) {
                // Loads "Data/Master/<LangDir>/AssetGachaMaster" only once per instance; the cast
                // yields null if the asset is not of this type.
                this.m_gachaMaster = Resources.Load("Data/Master/" + GlobalObjects.Instance.LangDir + "/AssetGachaMaster") as AssetGachaMaster;
            }
		}
		
		public int GachaLinupCount {
			get {
				return this.m_gachaMaster.Count;
			}
		}
		
        /// <summary>
        /// ガチャリストを管理
        /// </summary>
        /// <value>The get linup.</value>
		public List<AssetGachaMaster.Data> GetLinups {
			get {
				return this.m_gachaMaster.GetList();
            }
        }
		
        /// <summary>
        /// ガチャを引く
        /// </summary>
        /// <value>The result.</value>
		public Result Lottery
        {
			// Each read of this property performs a new draw, so reading it twice draws twice.
			get {
				// ガチャ抽選を行う
                AssetGachaMaster.Data wUnit = this.m_gachaMaster.GetLottery();

                SaveData.UserUnitInfo wUnitInfo = GlobalObjects.Instance.UD.GetUnitInfo(wUnit.unitId);
                bool wIsNew = false;
                // Only the first acquisition marks the data modified and saves; repeat draws write
                // nothing.
                if (!wUnitInfo.have) {
                    wUnitInfo.have = true;
                    wIsNew = true;
                    GlobalObjects.Instance.UD.Modify = true;
                    GlobalObjects.Instance.UD.SaveData();
                }
                return new Result(wUnit.unitId, wIsNew);
            }
        }

		public Result TestLottery
		{
			get {
				// ガチャ抽選を行う
                AssetGachaMaster.Data wUnit = this.m_gachaMaster.GetLottery();
				return new Result( wUnit.unitId, true );
            }
        }
	}
}
