/*
 * Builds a scrolling debug menu with one thumbnail button for each Animal-type unit in the unit
 * master; clicking a button spawns that unit's item prefab in debug mode under the background
 * object of GlobalObjects.Instance.GC. _OnStart fills the list through AddMenuItem and then
 * repositions the grid and resets the scroll, so the new children are laid out before they show.
 * ScrollView is only an alias for scrollObject, so that object must carry both the UIGrid and the
 * UIScrollView components.
 */
using UnityEngine;
using Game;

public class ItemDebugMenu : ModalBase
{
	public GameObject scrollObject = null;
	
	public GameObject prefabThumbnail = null;


	protected override void	_OnStart()
	{
		base._OnStart();
		
		GlobalObjects.Instance.UM.Foreach( (int _i, AssetUnitMaster.Data _x) =>
		{
			if( _x.type == (int)UnitConstant.Type.Animal )
			{
				AddMenuItem( _x.unitId );
			}
		} );
		
		ScrollView.GetComponent<UIGrid>().Reposition();
        ScrollView.GetComponent<UIScrollView>().ResetPosition();
	}


    private GameObject ScrollView
    {
        get { return scrollObject; }
    }


	protected GameObject AddMenuItem( string i_unitId )
    {
        GameObject newMenu = NGUITools.AddChild( ScrollView, prefabThumbnail );

        UIScrollView uiScrollView = ScrollView.GetComponent<UIScrollView>();

        // ドラッグ可能に
        UIDragScrollView uiDragScrollView = newMenu.AddComponent<UIDragScrollView>();
        uiDragScrollView.scrollView = uiScrollView;

        // コリジョン
        BoxCollider2D box2d = newMenu.AddComponent<BoxCollider2D>();
        box2d.offset = new Vector2( 0, 0 );
        box2d.size = new Vector2( 200, 200 );

        // ボタンとして動作させる
        UIButton Button = newMenu.AddComponent<UIButton>();
		// NGUI finds OnSelectMenu by name, and parameter 0 is bound here to this thumbnail's unit
		// id, so renaming that method or changing its parameters breaks the click.
		EventDelegate ed = new EventDelegate( this, "OnSelectMenu" );
		ed.parameters[0].value = i_unitId;
		Button.onClick.Add( ed );

        // 名前を変更
        newMenu.name = i_unitId;

        // 背景
        Thumbnail thumbnail = newMenu.GetComponent<Thumbnail>();
        thumbnail.SetUnitID( i_unitId );
        thumbnail.Pivot = UIWidget.Pivot.Center;

        return newMenu;
    }


	public void OnSelectMenu( string i_unitId )
	{
        AssetUnitMaster.Data unitMasterData = GlobalObjects.Instance.UM.GetData(i_unitId);

        Vector3 pos = GlobalObjects.Instance.GC.GetNewItemPosition();
        // The prefab path is built from the unit's resId, so for each Animal unit a prefab must
        // exist under Prefabs/Items with that name.
        GameObject gameObject = Instantiate(Resources.Load("Prefabs/Items/" + unitMasterData.resId), pos, Quaternion.identity) as GameObject;
        gameObject.GetComponent<Unit>().DebugMode = true;
        gameObject.transform.parent = GlobalObjects.Instance.GC.BGObj.transform;
	}
}
