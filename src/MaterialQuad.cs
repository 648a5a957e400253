/*
 * Sets a four-vertex mesh's UVs to the sprite's source rectangle and sets localScale from the
 * sprite's scales, then removes itself. Other code may call Setup early. Start runs Setup only if
 * it has not already succeeded, then destroys this component alone and leaves the mesh and scale
 * as set.
 */
using UnityEngine;
using System;


public class MaterialQuad : MonoBehaviour
{
    #region メンバ変数
    bool _isInitialize = false;
    #endregion

    #region シリアライズ
    [Serializable]
    public class Sprite
    {
        public string name = string.Empty;
        public Rect src = new Rect( 0.0f, 0.0f, 1.0f, 1.0f );
        public float scaleX;
        public float scaleY;
    }
    #endregion

    #region 公開フィールド
    [SerializeField]
    public Sprite sprite = new Sprite();
    public float dispScale = 1f;
    public float dirScale = 1f;
    #endregion

    public void Setup()
    {
        MeshFilter meshFilter = this.GetComponent< MeshFilter >();

        // An empty name skips all setup, leaving UVs and scale untouched and _isInitialize false.
        if( 0 < sprite.name.Length )
        {
            float xMin = sprite.src.xMin;
            float yMin = sprite.src.yMin;
            float xMax = sprite.src.xMax;
            float yMax = sprite.src.yMax;

			meshFilter.mesh.uv = new Vector2[ ] {
                new Vector2( xMin, yMin ),
                new Vector2( xMax, yMax ),
                new Vector2( xMax, yMin ),
                new Vector2( xMin, yMax )
            };

            Vector3 scale = this.transform.localScale;
            // dirScale multiplies only x, so −1 mirrors the quad horizontally; z is left as it
            // was.
            scale.x = sprite.scaleX * this.dispScale * this.dirScale;
            scale.y = sprite.scaleY * this.dispScale;
            this.transform.localScale = scale;

            _isInitialize = true;
        }
    }

    void Start()
    {
        if( !_isInitialize )
        {
            this.Setup();
        }
        GameObject.Destroy( this );
    }
}
