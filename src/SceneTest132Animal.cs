/*
 * A test scene that turns on the game controller and kills ITEM-layer units under a drag. It
 * repeats the swipe handling of SceneTest132, with a radius and ray length of 0.1 instead of 1, so
 * only units right at the finger are hit.
 */
using UnityEngine;
using Game;


public class SceneTest132Animal : SceneBase
{

    protected override void _OnStart()
    {
    }


    protected override void _OnEnable()
    {
		GlobalObjects.Instance.ActiveGameController( true, this, false );

        TouchManager.Instance.Drag += _OnSwipe;
    }


    protected override void _OnDisable()
    {
        // Only the drag handler is removed here; the game controller is not switched off in this
        // scene's disable.
        if (TouchManager.Instance != null)
        {
            TouchManager.Instance.Drag -= _OnSwipe;
        }
    }
    

    private void _OnSwipe(object sender, CustomInputEventArgs e)
    {
        LayerMask mask = LayerMask.GetMask("ITEM");
        Vector3 worldPos = MainCamera.ScreenToWorldPoint(e.Input.ScreenPosition);
        Collider2D collider = Physics2D.OverlapCircle(worldPos, 0.1f, mask);

        if (collider)
        {
            RaycastHit2D[] hits = Physics2D.RaycastAll(worldPos, -Vector2.up, 0.1f, mask);

            if (hits.Length > 0)
            {
                foreach (RaycastHit2D hit in hits)
                {
                    Unit unit = hit.collider.gameObject.GetComponent<Unit>();
                    unit.SetState(Unit.State.Kill, true);
                }
            }
        }
    }
}
