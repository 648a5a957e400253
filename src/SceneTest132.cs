/*
 * A test scene that loads play data, turns on the game controller and listens to touch events. A
 * touch above world y 4 spawns a starting unit through this object's GameController, and a drag
 * kills the ITEM-layer units under the finger. The handlers are added in _OnEnable and removed in
 * _OnDisable, and Escape quits at once.
 */
using UnityEngine;
using Game;


public class SceneTest132 : SceneBase
{
    protected override void _OnStart()
    {
		// ゲームデータの読み込み（ゲームの状態を復元する）
        if( !GlobalObjects.Instance.GC.LoadGamePlayData() )
        {
            DebugUtility.Assert( false, "プレイデータがロードできませんでした。");
        }
    }


    protected override void _OnEnable()
    {
		GlobalObjects.Instance.ActiveGameController( true, this );

        TouchManager.Instance.Drag += _OnSwipe;
        TouchManager.Instance.TouchStart += _OnTouchStart;
        TouchManager.Instance.TouchEnd += _OnTouchEnd;
	}


    protected override void _OnDisable()
    {
        // Exitシーケンスで破棄されているか
        if( GlobalObjects.Instance != null )
        {
			GlobalObjects.Instance.ActiveGameController( false,  null );

            if (TouchManager.Instance != null)
            {
                TouchManager.Instance.Drag -= _OnSwipe;
                TouchManager.Instance.TouchStart -= _OnTouchStart;
                TouchManager.Instance.TouchEnd -= _OnTouchEnd;
            }
        }
    }


    protected override void _OnUpdate()
    {
        // アンドロイド戻るボタン
        if (Input.GetKey(KeyCode.Escape))
        {
            // アプリケーション終了処理
            Application.Quit();
            return;
        }
    }


    private void _OnTouchStart(object sender, CustomInputEventArgs e)
    {
        Vector3 worldPos = MainCamera.ScreenToWorldPoint(e.Input.ScreenPosition);

        // Only the world height decides this: a touch that maps to y 5 adds a unit, and one at y 3
        // does nothing.
        if( worldPos.y > 4 )
        {
            GameController gc = gameObject.GetComponent<GameController>();
            gc.AddUnit( "unit_0066", GameUtility.getNowUT(), false, true );  // 蚊からスタート
        }
    }


    private void _OnTouchEnd(object sender, CustomInputEventArgs e)
    {
    }


    private void _OnSwipe(object sender, CustomInputEventArgs e)
    {
        LayerMask mask = LayerMask.GetMask("ITEM");
        Vector3 worldPos = MainCamera.ScreenToWorldPoint(e.Input.ScreenPosition);
        // The radius-1 circle only decides whether anything is near. The units to kill come from a
        // downward raycast of length 1 from the same point, so a unit inside the circle but not
        // below the point survives.
        Collider2D collider = Physics2D.OverlapCircle(worldPos, 1, mask);

        if (collider)
        {
            RaycastHit2D[] hits = Physics2D.RaycastAll(worldPos, -Vector2.up, 1, mask);

            if (hits.Length > 0)
            {
                foreach (RaycastHit2D hit in hits)
                {
                    Unit unit = hit.collider.gameObject.GetComponent<Unit>();
                    // Every object hit on the ITEM layer must carry a Unit component for this
                    // call.
                    unit.SetState(Unit.State.Kill, true);
                }
            }
        }
    }


}
