/*
 * A separate asset type with the same key/text storage and lookup as AssetMessageGame.
 */
using UnityEngine;

namespace Game
{
	public class AssetMessageNotify : AssetMessageGame
	{
	}
}
