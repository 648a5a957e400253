/*
 * Plays a gacha animation from an SWF through pumpkin MovieClips. Awake preloads the SWF, and
 * Start takes the main clip, disables mouse input and parks it at "_wait". PlayStart jumps to
 * "_start", sets the environment BGM to half volume, plays sound 8 and marks the clip as playing.
 * While it plays, each frame records the main clip's label, and when it equals one of four "_kami"
 * labels, the matching confetti child clip starts once. Callers poll IsGetTimming and
 * IsOutTimming, and CurrentStart rewinds everything to the waiting state.
 */
using System;
using System.Collections.ObjectModel;

using pumpkin.display;
using pumpkin.swf;

/// <summary>
/// 画面表示系クラス.
/// </summary>
public class SwfGacha : ObjectBase
{
    //-------------------------------------------------------------------------
    // 定数、列挙.
    //-------------------------------------------------------------------------
    /// <summary>フレーム名: 待機状態.</summary>
    private const string FrameNameWait  = "_wait";
    /// <summary>フレーム名: 開始.</summary>
    private const string FrameNameStart = "_start";
    
    private const string SwfPath = "Swf/gacha.swf";

    /// <summary>
    /// Each value indexes SymbolNames. EffStart to EffEnd cover the four confetti symbols, so
    /// EffNum is 4, and MaxNum matches the five names.
    /// </summary>
    private enum Symbol
    {
        Main       = 0,
        EffKami1   = 1,
        EffKami2   = 2,
        EffKami3   = 3,
        EffKami4   = 4,
        MaxNum     = 5,
        EffStart   = Symbol.EffKami1,
        EffEnd     = Symbol.EffKami4,
        EffNum     = (Symbol.EffEnd - Symbol.EffStart) + 1,
    }


    //=========================================================================
    // オーバーライド.
    //=========================================================================
    protected override void _OnAwake()
    {
        base._OnAwake();
        MovieClipPlayer.preloadSWF(SwfPath);
        SetScreenWidthAndHeightFromEditorGameViewViaReflection();

        // Field initializers run before Awake, so KamifubukiFrameNames already exists here. The
        // four flags line up by index with that list.
        m_kamiDisps = new bool[KamifubukiFrameNames.Count];
        IsPlay = false;
    }
    protected override void _OnStart()
    { 
        base._OnStart();

        m_McMainClip = gameObject.GetComponent<MovieClipBehaviour>().movieClip;
        m_McMainClip.mouseChildrenEnabled = false;
        m_McMainClip.mouseEnabled         = false;

        CurrentStart();
    }
    protected override void _OnUpdate()
    { 
        base._OnUpdate();
        
        //---------------------------------------
        // 現在のフレームの情報を保存.
        //---------------------------------------
        string label = m_McMainClip.currentLabel;
        // Frames without a label keep the last label seen.
        if (label.Length > 0 && !label.Equals(CurrentFrameLabel))
        {
           CurrentFrameLabel = label;
        }

        //---------------------------------------
        // 演出用SWFのフレーム帳を更新.
        //---------------------------------------
        if (IsPlay)
        {
            // cnt keeps the flag index in step with the list. The break starts at most one
            // confetti clip per frame, and a flag stays set until _ResetKamifubuki.
            int cnt = -1;
            foreach (FrameToSymbol fts in KamifubukiFrameNames)
            {
                ++cnt;
                
                if (m_kamiDisps[cnt])
                {
                    continue;
                }

                if (fts.frameName == CurrentFrameLabel)
                {
                    MovieClip mc = GetMc(fts.targetSymbol);
                    mc.gotoAndPlay(FrameNameStart);
                    m_kamiDisps[cnt] = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The entries are in the same order as Symbol, so (int)Symbol gives the child's name.
    /// </summary>
    private readonly ReadOnlyCollection<string> SymbolNames = Array.AsReadOnly(new string[] {
            "m_mc_main",
            "m_mc_fx_kami_01",
            "m_mc_fx_kami_02",
            "m_mc_fx_kami_03",
            "m_mc_fx_kami_04",
        });

    //-------------------------------------------------------------------------
    // プロパティ.
    //-------------------------------------------------------------------------
    public bool IsPlay           { get; private set; }
    public string CurrentFrameLabel { get; private set; } // 今のフレームのラベル.
    public bool IsOutTimming     { get { return CurrentFrameLabel.Equals("_out"); } }
    /// <summary>
    /// True once the "_kami01" confetti has started.
    /// </summary>
    public bool IsGetTimming     { get { return m_kamiDisps[0]; } }
    private class FrameToSymbol
    {
        public string frameName;
        public Symbol targetSymbol;

        public FrameToSymbol(string i_frameName, Symbol i_targetSymbol)
        {
            frameName    = i_frameName;
            targetSymbol = i_targetSymbol;
        }
    };
    private readonly ReadOnlyCollection<FrameToSymbol> KamifubukiFrameNames =
            Array.AsReadOnly(new FrameToSymbol[] {
            new FrameToSymbol("_kami01", Symbol.EffKami1),
            new FrameToSymbol("_kami02", Symbol.EffKami2),
            new FrameToSymbol("_kami03", Symbol.EffKami3),
            new FrameToSymbol("_kami04", Symbol.EffKami4),
        });
    private MovieClip m_McMainClip;
    private bool[]    m_kamiDisps; // 紙吹雪表示済み状態格納用.

    private MovieClip GetMc(Symbol i_symbol)
    {
        // The child clip is found by name on every call.
        return m_McMainClip.getChildByName<MovieClip>(SymbolNames[(int)i_symbol]);
    }

    //===========================================================================.
    /// <summary>
    /// 演出開始(演出中).
    /// </summary>
    public void CurrentStart()
    {
        // Called from _OnStart and available to callers to return to the idle loop.
        m_McMainClip.gotoAndPlay(FrameNameWait);
        _ResetKamifubuki();
        IsPlay = false;
    }
    /// <summary>
    /// 演出開始(最初から)
    /// </summary>
    public void PlayStart()
    {
        // The confetti is reset first so that every "_kami" label can fire again on this run.
        _ResetKamifubuki();
        m_McMainClip.gotoAndPlay(FrameNameStart);
        GO.BGM.EnvHalfVlume = true;
        GO.SE.Play(8);
        IsPlay = true;
    }

    private void _ResetKamifubuki()
    {
        int cnt = -1;
        foreach (FrameToSymbol fts in KamifubukiFrameNames)
        {
            ++cnt;
            GetMc(fts.targetSymbol).gotoAndPlay(FrameNameWait);
            m_kamiDisps[cnt] = false;
        }
    }

    //=========================================================================
    // 一時的にここの定義がないとコンパイルが通らないので記述しておく。
    // (裏側でやっていることのためManageScreenSizeObjを使えないため、すべてここに移動した)
    //=========================================================================
    public void SetScreenWidthAndHeightFromEditorGameViewViaReflection() { }
    /// <summary>
    /// Both sizes are read from UnityEngine.Screen on every access.
    /// </summary>
    public int ScreenHeight { get { return UnityEngine.Screen.height; } }
    public int ScreenWidth  { get { return UnityEngine.Screen.width; } }
}
