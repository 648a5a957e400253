/*
 * Plays a one-shot opening animation on up to three optional targets and then removes itself.
 * _OnStart starts a fade-in, a scale up from zero, a move in from an offset and an alpha ramp; the
 * three iTween animations all use openDelay and a duration of one second. Only the alpha ramp
 * keeps this component alive, because iTween calls _updateSetAlpha and _finishSetAlpha on it by
 * name, and _finishSetAlpha destroys it when the ramp ends.
 */
using UnityEngine;


public class OpenUIAnim : ObjectBase
{
    public  GameObject  objectScale     = null;
    public  GameObject  objectMove      = null;
    public  GameObject  objectAlpha     = null;
    public  float       openDelay       = 0.0f;
    public  Vector3     startOffset     = Vector3.zero;



    protected override void  _OnStart()
    {
        base._OnStart();

        bool needRelease = false;

        // 表示したものをフェードイン
        FadeIn( null );

        // 拡大.
        if( objectScale != null )
        {
            iTween.ScaleFrom( objectScale,
                    iTween.Hash("x", 0.0f, "y", 0.0f,
                    "time", 1.0f, "delay", openDelay, "easetype", iTween.EaseType.easeOutBack) );
        }

        // 移動.
        if( objectMove != null )
        {
            // MoveFrom animates from fromPos back to the current position: at local (0,0,0) with
            // an offset of (0,-100,0), the object rises from y -100 to 0.
            Vector3 fromPos = objectMove.transform.localPosition + startOffset;

            iTween.MoveFrom( objectMove,
                    iTween.Hash("islocal", true, "position", fromPos,
                        "time", 1.0f, "delay", openDelay, "easetype", iTween.EaseType.easeOutBack) );
        }

        // アルファ
        if( objectAlpha != null )
        {
            UIRect rect = objectAlpha.GetComponent<UIRect>();

            if( rect == null )
            {
                rect = objectAlpha.GetComponentInChildren<UIRect>();
            }

            if( rect != null )
            {
                // Setting alpha to 0 before the delayed tween starts keeps the target from showing
                // at full opacity during openDelay.
                rect.alpha = 0.0f;

                iTween.ValueTo( gameObject,
                        iTween.Hash( "from", 0.0f, "to", 1.0f, "time", 1.0f, "delay", openDelay, "onupdate", "_updateSetAlpha", "oncomplete", "_finishSetAlpha" ) );

                needRelease = true;
            }
        }

        // スクリプトを廃棄.
        if( needRelease == false )
        {
            // iTween runs the scale and move tweens on their target objects, so removing this
            // component does not stop them.
            Destroy( this );
        }
    }


    /// <summary>
    /// アルファ更新.
    /// </summary>
    /// <param name="_value"></param>
    private void _updateSetAlpha( float _value )
    {
        // The UIRect is looked up again on every update, first on objectAlpha and then in its
        // children, and the value is applied only if one is found.
        UIRect rect = objectAlpha.GetComponent<UIRect>();

        if( rect == null )
        {
            rect = objectAlpha.GetComponentInChildren<UIRect>();
        }

        if( rect != null )
        {
            rect.alpha = _value;
        }
    }


    /// <summary>
    /// アルファが変更し終わった
    /// </summary>
    private void _finishSetAlpha()
    {
        Destroy( this );
    }
}
