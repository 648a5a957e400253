/*
 * Caches textures by resource path and loads each path once, on the first Get. Setup must be
 * called before Load or Get, because it creates the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;


	public class TextureManager {

		Dictionary<string, Texture> m_dicTexture;

		// 初期化
		public void Setup()
		{
			m_dicTexture = new Dictionary<string, Texture>();
		}

		// テクスチャ破棄
		void OnDestroy()
		{
			m_dicTexture = null;
		}

		// テクスチャ読み込み
		public void Load(string i_texPath)
		{
			if ( m_dicTexture.ContainsKey(i_texPath) ) {
				return;
			}

			var l_tex = Resources.Load<Texture>(i_texPath);
			DebugUtility.Assert ( l_tex != null, "テクスチャ読み込み失敗 -> " + i_texPath);

			// The entry is stored even when the load returned null, so a later Get returns that
			// null instead of reloading.
			m_dicTexture.Add (i_texPath , l_tex );
		}

		// テクスチャ取得
		public Texture Get(string i_texPath)
		{
			if (m_dicTexture.ContainsKey (i_texPath)) {
				return m_dicTexture [i_texPath];
			} else {
				Load (i_texPath);
				// ロードして再取得
				return Get (i_texPath);
			}
		}
	}
