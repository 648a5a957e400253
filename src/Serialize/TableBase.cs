/*
 * Keeps a serialized list of pairs and a dictionary view of it that is built on first use. Reads
 * and writes go to the dictionary, and Apply copies it back into the list so the changes get
 * serialized.
 */
using System.Collections.Generic;
using System;
using UniLinq;
using UnityEngine;

namespace Serialize
{
	[Serializable]
	public class TableBase <TKey,TValue,TPair> where TPair : KeyAndValue<TKey,TValue>, new()
	{
		[SerializeField]
		protected List<TPair> list;
		/// <summary>
		/// Not serialized. It is built from list on the first GetTable call and then kept, so later
		/// edits to the list through GetList are not seen until Reset.
		/// </summary>
		protected Dictionary<TKey, TValue> table;
		public TableBase()
		{
			this.list = new List<TPair>();
		}

		public Dictionary<TKey, TValue> GetTable()
		{
			if(this.table == null)
			{
				this.table = ConvertListToDictionary(list);
			}
			return this.table;
		}

		public List<TPair> GetList()
		{
			return list;
		}

		public TValue GetValue(TKey key)
		{
			if (this.GetTable().Keys.Contains(key))
			{
				// すでに存在しているKeyなら値を返す.
				return this.GetTable()[key];
			}
			else
			{
				// 存在していないKeyならNullかその型のデフォルト値を返す.
				return default(TValue);
			}
		}

		/// <summary>
		/// GetTable runs first, so table is never null when Add is reached.
		/// </summary>
		public void SetValue(TKey key, TValue value)
		{
			if (this.GetTable().Keys.Contains(key))
			{
				// すでに存在しているKeyなら値を設定する.
				this.table[key] = value;
			}
			else
			{
				// 新しく値を追加する.
				this.table.Add(key, value);
			}
		}

		/// <summary>
		/// 値をリセットします
		/// </summary>
		public void Reset()
		{
			this.table = new Dictionary<TKey, TValue>();
			this.list = new List<TPair>();
		}

		public void Apply()
		{
			this.list = ConvertDictionaryToList(this.GetTable());
		}

		// ListからDictionaryへ変換する
		private static Dictionary<TKey,TValue> ConvertListToDictionary(List<TPair> list)
		{
			Dictionary<TKey, TValue> table = new Dictionary<TKey, TValue>();
			foreach(KeyAndValue<TKey,TValue> pair in list)
			{
				// Add throws if the list holds the same key twice.
				table.Add(pair.Key, pair.Value);
			}
			return table;
		}

		// Dictionaryからlistへ変換する
		private static List<TPair> ConvertDictionaryToList(Dictionary<TKey, TValue> table)
		{
			List<TPair> list = new List<TPair>();
			if(table != null)
			{
				foreach (var v in table)
				{
					TPair t = new TPair();
					t.Key = v.Key;
					t.Value = v.Value;

					list.Add(t);
				}
			}

			return list;
		}
	}
}
