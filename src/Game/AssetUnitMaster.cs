/*
 * UnitConstant.Type lists unit kinds. AssetUnitMaster is a ScriptableObject list of per-unit
 * master records, each holding display, economy, asset and per-platform store product fields, with
 * lookup by unit ID.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
  public class UnitConstant
  {
    public enum Type : int
    {
      /// <summary>
      /// Explicitly 0, so Bait = 1 and Animal = 2.
      /// </summary>
      None = 0,
      Bait,
      Animal,

      /// <summary>
      /// Equals 3, the number of members before it (None included).
      /// </summary>
      Num,
    };
  }

  [System.Serializable]
  public class AssetUnitMaster : ScriptableObject
  {
    [System.Serializable]
    public class Data
    {
      [System.Serializable]
      public class iOS
      {
        public string productId;
        public string priceTier;
      }

      [System.Serializable]
      public class Android
      {
        public string productId;
        public int price;
      }

      [System.Serializable]
      public class Unlock
      {
        public string unitId;
        public int collectNum;
      }

      public string unitId;    // ユニットID
      public string resId; // リソースID
      public string name;  // 名称ID
      public int type;  // ユニットタイプ
      public int coin;  // コイン取得枚数
      public bool isHave; // 有り無し
      public bool isShop; // ショップで出力
      public int shopNumber;    // ショップの表示順
      public int stockNumber;   // ストックの表示順
      public int addBait;   // 遊び加算
      public int costBait;  // 必要遊び
      public int bornTime;  // 発生時間
      public int sellPrice; // 売却価格

      public string unityId;    // ユニティーアセットID
      public string texName;    // テクスチャ名
      public int texPos;    // フレームに対するテクスチャの位置
      public int frame; // サイズに使われるフレーム
      public string seName; // セット音名
      public int intermediateType;  // 仕掛け品での中間段類

      /// <summary>
      /// Created with each record, so these nested objects start out non-null.
      /// </summary>
      public iOS iOsProduct = new iOS();
      public Android andProduct = new Android();

      /// <summary>
      /// Three slots, each null until it is assigned.
      /// </summary>
      public Unlock[] unlocks = new Unlock[3];
    }

    public List<Data> m_list = new List<Data>();
    
    public void Clear()
    {
      this.m_list.Clear();
    }

    public void Add(Data i_unitData)
    {
      this.m_list.Add(i_unitData);
    }

    /// <summary>
    /// マスターデータからユニットを検索する
    /// </summary>
    /// <returns>The unit.</returns>
    /// <param name="i_unitId">Unit identifier.</param>
    public Data Get(string i_unitId)
    {
      // The first record whose unitId matches, or null.
      return this.m_list.Find(x => x.unitId == i_unitId);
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
