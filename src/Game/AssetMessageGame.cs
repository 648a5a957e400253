/*
 * A ScriptableObject list of key/text pairs searched linearly. GetText returns the text stored for
 * a key.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
	public class AssetMessageGame : ScriptableObject
	{
        [System.Serializable]
        public class Data
        {
            public string key;
            public string value;

            public Data(string i_key, string i_value)
            {
                this.key = i_key;
                this.value = i_value;
            }
        }

        /// <summary>
        /// Duplicate keys are allowed; lookups return the first match.
        /// </summary>
        public List<Data> m_list = new List<Data>();

        public void Clear()
        {
            this.m_list.Clear();
        }

        public void Add(string i_key, string i_text)
        {
            this.m_list.Add(new Data(i_key, i_text));
        }

        /// <summary>
        /// キーを指定して、リスト内のデータを取得します
        /// </summary>
        /// <returns>The data.</returns>
        /// <param name="i_key">キー名.</param>
        public Data Get(string i_key)
        {
            // Returns null when the key is absent.
            return this.m_list.Find(x => x.key == i_key);
        }

        public string GetText(string i_key)
        {
            // For an unknown key Get returns null, and reading .value then throws a
            // NullReferenceException.
            return this.Get(i_key).value;
        }

        public List<Data> GetList()
        {
            return this.m_list;
        }
	}
}
