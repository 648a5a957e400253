/*
 * The boot scene. _OnStart restarts play through GlobalObjects.Instance.GC, and the first update
 * clears the title flag and changes to SceneMain, which then shows the title prefab.
 */
using UnityEngine;
using Game;

public class SceneStart : SceneBase
{
    /// <summary>
    /// Makes sure ChangeScene is requested on one update only.
    /// </summary>
    private bool isMoveScene = false;



    protected override void   _OnStart()
    {
        GlobalObjects.Instance.GC.RestartPlay();
    }

	/// <summary>
	/// 更新.
	/// </summary>
	protected override void _OnUpdate()
	{
		// 一度だけ檻シーンへ移行する
		if(!isMoveScene)
		{
			isMoveScene = true;
			GlobalObjects.Instance.IsTitleDisp	= false;
			GlobalObjects.Instance.ChangeScene( "SceneMain" );
	    }
	}


    protected override void   _OnEnable()
    {
		GlobalObjects.Instance.ActiveGameController( true, this, false );
    }


    protected override void   _OnDisable()
    {
        // Exitシーケンスで破棄されているか
        if( GlobalObjects.Instance != null ){
			GlobalObjects.Instance.ActiveGameController( false, null, false );
		}
    }
}
