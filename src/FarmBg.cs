/*
 * Sets up the farm background and its collider layout. On Awake it sizes the Quad to its texture's
 * pixel size times the UI Root scale, places MoveCollider for the current menu layout type, and
 * shifts the edge colliders by the difference between the screen aspect and the UIRoot design
 * aspect. PutRandomPos returns a random world point inside the PutArea mesh rectangle, which is
 * computed on first use and cached. ChangeMenuLayer tweens MoveCollider to the x position for
 * whatever layout type is currently in the config.
 */
using UnityEngine;

public class FarmBg : ObjectBase
{
    /// <summary>
    /// Local x of MoveCollider for layout type 0; any other layout type uses the right position
    /// below.
    /// </summary>
    private const float LeftMenuLayoutPos = 0.0f;
    private const float RightMenuLayoutPos = -0.22f;

    private GameObject m_moveClliderObj = null;

    /// <summary>
    /// Zero width means the put area has not been measured yet; see PutRandomPos.
    /// </summary>
    private Rect m_putArea = new Rect( 0, 0, 0, 0 );

	protected override void _OnAwake ()
    {
        GameObject wRoot = GameObject.Find("UI Root");

		GameObject wQuad = GameExtention.FindChild( this.gameObject, "Quad" );
		
		// 拡大設定
		Texture wTexture = wQuad.GetComponent<Renderer>().material.mainTexture;
		// Texture width and height in pixels, multiplied by the UI Root scale.
		wQuad.transform.localScale =
			new Vector3( wTexture.width * wRoot.transform.localScale.x, wTexture.height * wRoot.transform.localScale.y, 1.0f );

        //移動コライダーの移動制限値を設定する
        // UserDataからメニュー配置の情報を受け取って開始位置を設定する
        if (GO.UD.data.conf.menuLayoutType == 0)
        {
            GameExtention.SetLocalPositionX(this.MoveCollider.transform, LeftMenuLayoutPos);
        }
        else
        {
            GameExtention.SetLocalPositionX(this.MoveCollider.transform, RightMenuLayoutPos);
		}
		/////////////////////// 端に幅を付ける処理 /////////////////////
		// 9:16
		UIRoot wUIRoot = wRoot.GetComponent<UIRoot>();
		// Design aspect ratio; for example 720/1280 = 0.5625 (9:16).
		float wManual = (float)wUIRoot.manualWidth / (float)wUIRoot.manualHeight;
		float wCurrent = (float)Screen.width / (float)Screen.height;
		// For example, a 1125×2436 screen gives about 0.462 − 0.5625 ≈ −0.10. The right colliders
		// receive −0.10 and the left ones +0.10. On a screen with the design aspect the delta is
		// 0.
		float wDelta = wCurrent - wManual;
		GameExtention.AddLocalPositionX( GameExtention.FindChild( this.gameObject, "Collider_r" ).transform, wDelta );
		GameExtention.AddLocalPositionX( GameExtention.FindChild( this.gameObject, "Collider_l" ).transform, -wDelta );
		GameExtention.AddLocalPositionX( GameExtention.FindChild( this.MoveCollider, "MCollider_r" ).transform, wDelta );
		GameExtention.AddLocalPositionX( GameExtention.FindChild( this.MoveCollider, "MCollider_l" ).transform, -wDelta );
	}
    public Vector3 PutRandomPos
    {
        get {
            // Measured lazily on first read; a PutArea with zero width would be measured again on
            // every call.
            if( this.m_putArea.width == 0 ) {
                GameObject wCol = GameExtention.FindChild( this.gameObject, "PutArea" );
                MeshFilter wMesh = wCol.GetComponent<MeshFilter>();
                // The rectangle starts at vertex 0's world point, and its size is the absolute x
                // and y distance to vertex 1's world point.
                Vector3 wMinPos = wCol.transform.TransformPoint( new Vector3( wMesh.mesh.vertices[0].x, wMesh.mesh.vertices[0].y ) );
                Vector3 wMaxPos = wCol.transform.TransformPoint( new Vector3( wMesh.mesh.vertices[1].x, wMesh.mesh.vertices[1].y ) );
                this.m_putArea = new Rect( wMinPos.x, wMinPos.y, Mathf.Abs( wMinPos.x - wMaxPos.x ), Mathf.Abs( wMinPos.y - wMaxPos.y ) );
            }
            
            // A uniformly random point within the cached rectangle.
            return new Vector3( this.m_putArea.width * Random.value + this.m_putArea.xMin,
                                this.m_putArea.height * Random.value + this.m_putArea.yMin,
                                0.0f ); // z座標はここではいらないので0初期化
        }
    }
	
	private GameObject MoveCollider
	{
        get
        {
            // Found by name on first access, then cached in m_moveClliderObj.
            if (this.m_moveClliderObj == null)
            {
                this.m_moveClliderObj = GameExtention.FindChild( this.gameObject, "MoveCollider" );
            }
            
            return this.m_moveClliderObj;
        }
    }

	public void ChangeMenuLayer()
	{
		// Reads the layout type at call time, so the config must already hold the new value.
		float wTargetXPos = ( GO.UD.data.conf.menuLayoutType == 0 ) ? LeftMenuLayoutPos : RightMenuLayoutPos;
		iTween.MoveTo (this.MoveCollider,
                      iTween.Hash (
			"islocal", true,
			"x", wTargetXPos,
			"time", 1f
        )
        );
    }
}
