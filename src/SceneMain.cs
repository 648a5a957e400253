/*
 * Runs the main scene. _OnStart restores the saved play data, starts the title music and spawns
 * the title prefab while the title has not yet been shown. Enable and disable switch the global
 * game controller on for this scene and off again. On update, Escape opens a two-button quit
 * dialog when no modal is open, and choosing result 1 saves, stops the simulation and quits the
 * application.
 */
using UnityEngine;
using Game;


public class SceneMain : SceneBase
{
    protected override void   _OnStart()
    {
		// ゲームデータの読み込み（ゲームの状態を復元する）
		if (!GlobalObjects.Instance.GC.LoadGamePlayData())
		{
			// A failed load only raises the debug assertion; the music and title steps below still
			// run.
			DebugUtility.Assert(false, "プレイデータがロードできませんでした。");
		}
		
		// BGMを流す
		GlobalObjects.Instance.BGM.Play( (int)AudioController.Music.Title );
		
		// まだ、タイトルではない場合、タイトル演出を出す
		if (!GlobalObjects.Instance.IsTitleDisp)
		{
            Instantiate( Resources.Load("Data/NGUI/Prefabs/00_common/Title") );
        }
    }


    protected override void   _OnEnable()
    {
		GlobalObjects.Instance.ActiveGameController( true, this );
    }


    protected override void   _OnDisable()
    {
        // Exitシーケンスで破棄されているか
        if( GlobalObjects.Instance != null ){
			GlobalObjects.Instance.ActiveGameController( false, null );
		}
    }


    protected override void   _OnUpdate()
    {
        // モーダル未表示時のみ動作する
        if( !ModalBase.IsOnModal() )
        {
            if( Input.GetKey( KeyCode.Escape ) )
            {
                ShowExitModal();
            }
        }
    }


    /// <summary>
    /// 終了ダイアログ.
    /// </summary>
    private void    ShowExitModal()
    {
		GameObject pfModal = GlobalObjects.Instance.GetClonePrefab( GlobalObjects.GamePrefab.pfWarningModal );
		// IsBackArea is set on the cloned prefab before Instantiate, so the new instance carries
		// it, while the other fields are set on the instance itself.
		pfModal.GetComponent<ModalWarning>().IsBackArea = true;
		GameObject gameObj = Instantiate( pfModal );
		ModalWarning modalWarning = gameObj.GetComponent<ModalWarning>();
		MessageData msgMaster = GlobalObjects.Instance.MsgMaster;
		
		modalWarning.Result = -1;
		modalWarning.Caption = msgMaster.GetText("KEY_warning13");
		modalWarning.Text = msgMaster.GetText("KEY_warning14");
		modalWarning.Button1Name = msgMaster.GetText("KEY_warning15");
		modalWarning.Button2Name = msgMaster.GetText("KEY_warning16");
		modalWarning.Is2Button = true;
		modalWarning.IsUseCheckBox = false;
		modalWarning.SetResultCallback( (modal, result) =>
		{
			if( result == 1 ){
				GlobalObjects.Instance.UD.SaveData();
				GlobalObjects.Instance.GC.StopSimulation( );
				Application.Quit( );
			}
		} );
    }
}
