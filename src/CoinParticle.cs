/*
 * Flies a coin object to the header's coin icon over 1.2 seconds using iTween. When it lands, it
 * pushes the saved coin total to the header, plays the header's coin animation and destroys
 * itself. The target position is computed once and cached in a static field shared by all coin
 * particles.
 */
using UnityEngine;
using Game;

public class CoinParticle : ObjectBase
{
    private static Vector2 ms_targetPos = Vector2.zero;

    protected override void _OnStart ()
    {
        // Vector2.zero serves as the "not computed yet" marker, so a target that really sits at
        // the origin would be recomputed on every start.
        if( ms_targetPos.Equals(Vector2.zero) )
        {
            GameObject wRoot = GameObject.Find( "UI Root" );
            GameObject wCoin = GameExtention.FindChild( wRoot, "spr_00_CoinIcon(010)" );
            GameObject wHeader = GameExtention.FindChild( wRoot, "Header" );
            // The icon's position relative to the header plus the header's position, scaled by the
            // UI Root scale below.
            Vector3 wTargetPos = wCoin.transform.localPosition + wHeader.transform.localPosition;
            ms_targetPos.x = wRoot.transform.localScale.x * wTargetPos.x;
            ms_targetPos.y = wRoot.transform.localScale.y * wTargetPos.y;
        }

		iTween.MoveTo( gameObject, iTween.Hash
            ("islocal", true,
            "x", ms_targetPos.x,
            "y", ms_targetPos.y,
            "time", 1.2f,
             "easeType", "easeInBack",
             
             "oncomplete", "_OnComplete"
             ) );
	}
	
	/// <summary>
	/// iTween calls this by the name given in "oncomplete", so renaming it breaks the callback.
	/// </summary>
	private void _OnComplete()
	{
		MainHeader wHeader = GlobalObjects.Instance.GC.UIHeader;
		if(wHeader != null ) {
			wHeader.Coin = GlobalObjects.Instance.UD.data.game.coin;
			wHeader.AnimCoin();
		}
		Destroy( gameObject );
	}
}
