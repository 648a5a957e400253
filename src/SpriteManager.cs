/*
 * Caches sprites per resource pack. Each pack path is loaded once, and its sprites are then looked
 * up by sprite name.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteManager : MonoBehaviour {


	private Dictionary<string,
				Dictionary<string, Sprite>
			> m_dicSprites;

	void Awake()
	{
		m_dicSprites = new Dictionary<string, Dictionary<string, Sprite>>();
	}

	// Pack名からスプライトをロード
	public void loadSprite( string i_packName )
	{
		if( m_dicSprites.ContainsKey( i_packName ) )
		{
			return;
		}

		Sprite[] l_loadSprites
			= Resources.LoadAll<Sprite>( i_packName );

		int l_loadSpriteCnt = l_loadSprites.Length;

		DebugUtility.Assert( l_loadSpriteCnt > 0 , "not found " + i_packName );

		var l_sprites = new Dictionary<string,Sprite>();
		for(int i_spriteNo = 0; i_spriteNo < l_loadSpriteCnt; ++i_spriteNo)
		{
			// A later sprite with a duplicate name overwrites the earlier one.
			l_sprites[l_loadSprites[ i_spriteNo ].name] = l_loadSprites[ i_spriteNo ];
		}

		// If execution gets past the assertion, an empty pack is still stored. getSprite's retry
		// then finds the pack and returns null instead of loading again.
		m_dicSprites[i_packName] = l_sprites;
	}

	// 画像を取得
	public Sprite getSprite
		( string i_packName , string i_spriteName   )
	{
		if (m_dicSprites.ContainsKey( i_packName ))
		{
			var l_sprites = m_dicSprites[ i_packName ];
			if(l_sprites.ContainsKey(i_spriteName))
			{
				return l_sprites[i_spriteName];
			}
			else
			{
				// エラー
				DebugUtility.Assert( false , "not found sprite name is \"" + i_spriteName + "\" in " + i_packName);
				return null;
			}
		}
		else
		{
			// ロードしてからやり直し
			loadSprite( i_packName );
			return getSprite( i_packName , i_spriteName );
		}
	}
}
