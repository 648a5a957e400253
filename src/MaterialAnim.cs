/*
 * Animates a sprite sheet on a mesh by rewriting the mesh's UVs cell by cell, and faces it left or
 * right by flipping localScale.x. Play picks a starting entry of s_anims through
 * s_animIndexes[type]. _SetUV writes that entry's cell UVs and reloads the frame countdown, and
 * Update moves to the entry's _NEXT when the countdown runs out. Awake must fetch the mesh, and
 * Start must capture the original scale, before Play or SetFlip can work.
 */
using System;
using System.Collections.ObjectModel;

using UnityEngine;

public class MaterialAnim : MonoBehaviour
{
    #region Define
    /// <summary>
    /// ____ is used as the starting value in Start; it differs from Idle and Move, so the first
    /// Play call is never skipped as a repeat.
    /// </summary>
    public enum AnimNo
    {
        Idle	= 0,
        Move	= 1,
        ____	= 2,
    }
    public enum Dir
    {
        N = 0,
        L = 1,
        R = 2,
    }
    public enum SizePattern
    {
        S = 0,
        M = 1,
        L = 2,

        Num = 3,
    }
    #endregion

    #region プロパティ
    public short  type  = 0;
    public short  line  = 0;
    public short  frame = 0;
    public SizePattern sizePtn = SizePattern.S;
    #endregion


    #region メンバ変数
    private short   m_dir;
    private Mesh    m_mesh;
    private Vector2 m_scale;

    private AnimNo m_animNo;
    private int    m_animIndex;
    private int    m_animFrame;
    #endregion

    #region 静的メンバ変数
    private class AnimData
    {
        public short    _INDEX;
        public short    _NEXT;
        public short    _EXT;

        /*==========================================================================
         * Construtor
        --------------------------------------------------------------------------*/
        public AnimData(
            short   i_index,
            short   i_next,
            short   i_ext
        ) {
            _INDEX = i_index;
            _NEXT  = i_next;
            _EXT   = i_ext;
        }
    }
    /// <summary>
    /// Each entry holds a sheet cell (_INDEX) and the entry that follows it (_NEXT), with -1
    /// meaning stay put; here entry 0 holds still and entries 1→2→3→4→1 loop through cells 1 to 4.
    /// </summary>
    private static AnimData[ ]  s_anims = new AnimData[ ]
    {
        new AnimData( 0, -1, 0),
        new AnimData( 1,  2, 0),
        new AnimData( 2,  3, 0),
        new AnimData( 3,  4, 0),
        new AnimData( 4,  1, 0)
    };
    /// <summary>
    /// Indexed by type, then by AnimNo: type 0 maps Idle to entry 0 and Move to entry 1, and any
    /// other type throws an index error in Play.
    /// </summary>
    private static int[ ][ ] s_animIndexes = new int[ ][ ]
    {
        new int[ ]{ 0, 1 },
    };

    /// <summary>
    /// Cells per row for each size, 1/size truncated: S 6 (from 6.4), M 8 (from 8.53), L 5 (from
    /// 5.12).
    /// </summary>
    public static readonly ReadOnlyCollection<int> c_sizePatternKindNum = Array.AsReadOnly( new int[ ]
    {
        (int)(1.0f / 0.15625f),
        (int)(1.0f / 0.1171875f),
        (int)(1.0f / 0.1953125f),
    } );
    public static readonly ReadOnlyCollection<float> c_sizePatternSize = Array.AsReadOnly( new float[ ]
    {
        0.15625f,
        0.1171875f,
        0.1953125f,
    } );
    /// <summary>
    /// These initializers run in declaration order, so the two collections above are filled first;
    /// the leftover strip is S 1 − 0.9375 = 0.0625, M 0.0625, L 1 − 0.9765625 = 0.0234375.
    /// </summary>
    public static readonly ReadOnlyCollection<float> c_sizePatternOfs = Array.AsReadOnly( new float[ ]
    {
        1.0f - c_sizePatternSize[ ( int )SizePattern.S ] * c_sizePatternKindNum[ ( int )SizePattern.S ],
        1.0f - c_sizePatternSize[ ( int )SizePattern.M ] * c_sizePatternKindNum[ ( int )SizePattern.M ],
        1.0f - c_sizePatternSize[ ( int )SizePattern.L ] * c_sizePatternKindNum[ ( int )SizePattern.L ],
    } );
    #endregion

    /*==========================================================================
     * Called By Engine
    --------------------------------------------------------------------------*/
    void Awake()
    {
        // MeshFilter.mesh returns this object's own mesh instance, so UV writes here do not change
        // a shared mesh asset.
        m_mesh = this.gameObject.GetComponent<MeshFilter>( ).mesh;
    }
    void Start()
    {
        m_scale     = transform.localScale;
        m_animNo    = AnimNo.____;
        m_animIndex = -1;

        var dir = ( UnityEngine.Random.value > 0.5f ) ?  Dir.L : Dir.R;
        this.Play( AnimNo.Idle, dir );
    }
    void Update()
    {
        // frame is counted in Update calls, one per rendered frame; an entry with _NEXT of −1 is
        // never left.
        if( s_anims[m_animIndex]._NEXT >= 0 )
        {
            if( --m_animFrame <= 0 )
            {
                this._SetUV( s_anims[m_animIndex]._NEXT, ( Dir )m_dir );
            }
        }
    }

    /*==========================================================================
     * Method
    --------------------------------------------------------------------------*/
    public void Play(
        AnimNo  i_animNo,
        Dir     i_dir = Dir.N
    ) {
        // Running the same animation again with Dir.N does nothing. Passing L or R always
        // reapplies the flip and restarts at the start entry, unless that entry is already
        // showing.
        if( ( m_animNo != i_animNo ) ||
            ( i_dir != Dir.N ) )
        {
            m_animNo    = i_animNo;
            m_dir       = ( short )i_dir;
            this._SetUV( s_animIndexes[type][(int)i_animNo], (Dir)m_dir );
        }
    }
    public void SetFlip(
        Dir     i_dir
    ) {
        if( i_dir != Dir.N )
        {
            Vector2 scale   = transform.localScale;

            // Using the scale saved in Start instead of the current one keeps repeated flips from
            // cancelling each other: L keeps the original sign and R negates it.
            scale.x     = ( i_dir == Dir.L ) ? m_scale.x : -m_scale.x;
            transform.localScale = scale;
        }
    }

    public Dir DIR
    {
        get
        {
            return ( Dir )m_dir;
        }
    }

    private void _SetUV(
        int     i_idx,
        Dir     i_dir
    ) {
        this.SetFlip( i_dir );
        // The flip is applied before this early return, so a direction change still works when the
        // cell stays the same.
        if( m_animIndex == i_idx )
        {
            return;
        }

        var     cellIdx = s_anims[i_idx]._INDEX;

        m_mesh.uv   = _GetTextureUV( cellIdx, line );

        m_animIndex = i_idx;
        m_animFrame = this.frame;
    }

    private Vector2[ ] _GetTextureUV( int i_cellNo, int i_line )
    {
        int     kind    = ( int )sizePtn;
        float   size    = c_sizePatternSize[ kind ];

        float   ux  = size * i_cellNo;
        float   uy  = size * ( c_sizePatternKindNum[ kind ] - i_line - 1 ) + c_sizePatternOfs[ kind ];

        // These corners must line up with the mesh's four vertices; MaterialQuad.Setup writes its
        // UVs in the same order.
        return new Vector2[]{
                new Vector2(    ux,         uy          ),
                new Vector2(    ux + size,  uy + size   ),
                new Vector2(    ux + size,  uy          ),
                new Vector2(    ux,         uy + size   )
            };
    }
}
