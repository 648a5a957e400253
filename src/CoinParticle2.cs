/*
 * Frame-counted version of the coin flight. It moves the object from its start position to the
 * header coin icon over 48 frames, then writes the saved coin total to the header and destroys
 * itself. The target is cached in a static field the same way as in CoinParticle.
 */
using UnityEngine;
using Game;

public class CoinParticle2 : MonoBehaviour
{
	private const int MoveFrame = 48;
	
	private static Vector2 ms_targetPos = Vector2.zero;
	
    private float m_startX;
    private float m_startY;
    private int m_count;

	void Start ()
    {
        if( ms_targetPos.Equals(Vector2.zero) )
        {
            GameObject wRoot = GameObject.Find( "UI Root" );
            GameObject wCoin = GameExtention.FindChild( wRoot, "spr_00_CoinIcon(010)" );
            GameObject wHeader = GameExtention.FindChild( wRoot, "Header" );
            Vector3 wTargetPos = wCoin.transform.localPosition + wHeader.transform.localPosition;
            ms_targetPos.x = wRoot.transform.localScale.x * wTargetPos.x;
            ms_targetPos.y = wRoot.transform.localScale.y * wTargetPos.y;
        }
        
        m_startX = transform.localPosition.x;
        m_startY = transform.localPosition.y;
        m_count = 0;
	}
	
	void Update () {
        Vector3 wTemp = transform.localPosition;
        
        // 移動させる
        float wAngle = (float)m_count / (float)MoveFrame;
        // t = m_count / 48. X follows sin(pi/2·t), so it moves fast first and slows near the
        // target; at t = 0.5 it has covered about 0.707 of the distance.
        float wValueX = ( ms_targetPos.x - m_startX ) * Mathf.Sin( Mathf.PI / 2 * wAngle );
        // 1 + sin(3pi/2 + pi/2·t) equals 1 − cos(pi/2·t), so Y starts slowly and speeds up; at t =
        // 0.5 it has covered about 0.293 of the distance, which curves the path.
        float wValueY = ( ms_targetPos.y - m_startY ) * ( 1 + Mathf.Sin( Mathf.PI * 3.0f / 2 + Mathf.PI / 2 * wAngle ) );
        wTemp.x = m_startX + wValueX;
        wTemp.y = m_startY + wValueY;
        transform.localPosition = wTemp;
        
        // The pre-increment means the 48th Update destroys the object, and that last frame is
        // drawn with t = 47/48.
        if( ( ++ m_count ) >= MoveFrame )
		{
			MainHeader wHeader = GlobalObjects.Instance.GC.UIHeader;
			if(wHeader != null ) {
				wHeader.Coin = GlobalObjects.Instance.UD.data.game.coin;
			}
			Destroy( gameObject );
		}
	}
}
