/*
 * A ScriptableObject that stores gacha entries (unit ID and weight) together with a running total
 * of the weights, kept in step by Add and Clear. GetLotterySimple picks an entry without using
 * weights. GetLottery draws an entry with probability proportional to its ratio. Both the list and
 * the total are serialized with the asset.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;

namespace Game
{
	[System.Serializable]
	public class AssetGachaMaster : ScriptableObject
	{
        /// <summary>
        /// ガチャデータ
        /// </summary>
        [System.Serializable]
        public class Data
        {
            public string unitId;   // ユニットID
            public int ratio;   // 排出比率
        }

        /// <summary>
        /// Must equal the sum of all ratios in m_list; only Add and Clear update it, so changing
        /// the list through GetList leaves it stale.
        /// </summary>
        [SerializeField]
        private int m_totalRatio;   // 排出比率から計算した今回のガチャの排出比率の合計値
        [SerializeField]
        private List<Data> m_list = new List<Data>();

        /// <summary>
        /// リスト内容をリセットします
        /// </summary>
        public void Clear()
        {
            this.m_list.Clear();
            this.m_totalRatio = 0;
        }
 
        /// <summary>
        /// 引数のユニットデータをリストに追加します
        /// </summary>
        /// <param name="i_unitData">要素化したユニットデータ.</param>
        public void Add(Data i_unitData)
        {
            this.m_list.Add(i_unitData);
            this.m_totalRatio += i_unitData.ratio;
        }

        /// <summary>
        /// ユニットIDを指定して、ユニットデータを追加します
        /// </summary>
        /// <param name="i_unitId">ユニットID.</param>
        /// <param name="i_ratio">排出比率.</param>
        public void Add(string i_unitId, int i_ratio)
        {
            Data wUnitData = new Data();
            wUnitData.unitId = i_unitId;
            wUnitData.ratio = i_ratio;

            this.Add(wUnitData);
        }

        /// <summary>
        /// ユニットIDを指定して、ユニットデータを取得します
        /// </summary>
        /// <returns>The unit.</returns>
        /// <param name="i_unitId">ユニットID.</param>
        public Data Get(string i_unitId)
        {
            // Returns the first entry with a matching ID, or null if there is none.
            return this.m_list.Find(x => x.unitId == i_unitId);
        }

        public int Count
        {
            get
            {
                return this.m_list.Count();
            }
        }

        /// <summary>
        /// ガチャ抽選その１：シンプルなもの
        /// </summary>
        public Data GetLotterySimple()
        {
            // Does not consult ratio or m_totalRatio.
            Data wLottery = this.m_list.RandomElement();

            return wLottery;
        }

        /// <summary>
        /// ガチャ抽選その２：ガチャの排出比率を反映させたもの
        /// 欠点が1つあって、リスト内容が不変の場合でも毎回排出比率の一時的な計算を行うところ
        /// </summary>
        public Data GetLottery()
        {
            DebugUtility.Assert(this.Count > 0, "ガチャデータがロードされてません");

            // Random.Range with ints excludes the maximum, so rand falls in 1..total.
            int rand = Random.Range(1, this.m_totalRatio + 1);

            Data wGachaItem = null;
            // Each positive ratio claims the next rand values. With ratios A=3, B=0, C=2: rand 3
            // selects A (rand reaches 0, B is skipped, C breaks), and rand 4 selects C (A leaves
            // 1, C is taken).
            foreach(Data data in this.GetList ())
            {
                // Entries with a ratio of zero or less are never chosen.
                if(data.ratio <= 0)
                {
                    continue;
                }

                if(rand <= 0)
                {
                    break;
                }

                wGachaItem = data;
                rand -= data.ratio;
            }

            // Returns null when no entry has a positive ratio.
            return wGachaItem;
        }

        /// <summary>
        /// リスト全体を取得
        /// </summary>
        /// <returns>The list.</returns>
        public List<Data> GetList()
        {
            return this.m_list;
        }
	}
}
