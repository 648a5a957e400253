/*
 * Fills the warehouse modal with one row for each owned Animal unit and lets the player place a
 * unit in exchange for bait. _OnStart sets the fixed labels and the owned/total count, walks the
 * unit master's inventory order, and hands each owned Animal to _AddItem. _AddItem builds the row
 * and binds its put button to OnSelectMenu. OnSelectMenu checks the bait, then adds and saves the
 * unit, and _UpdateMenuItems refreshes the put-button state of every row. The page methods scroll
 * the list one way or the other.
 */
using UnityEngine;
using Game;

/// <summary>
/// 倉庫画面.
/// </summary>
public class ModalWarehouse : ModalScrollView {
    /// <summary>
	/// 横スクロール数.
	/// </summary>
    public int pageScrollNum = 3;


	/// <summary>
	/// 開始時の初期化.
	/// </summary>
    protected override void _OnStart()
    {
        base._OnStart();

        GameObject objBase = Base;
        MessageData msgMaster = GlobalObjects.Instance.MsgMaster;

        GameExtention.SetChildLabelText( objBase, "tx_caption_#442200(001)", msgMaster.GetText( "KEY_inventory01" ) );
        GameExtention.SetChildLabelText( objBase, "tx_body_#442200(007)", msgMaster.GetText( "KEY_inventory02" ) );
        GameExtention.SetChildLabelText( objBase, "txg_BtnFontA00_ac(011)", msgMaster.GetText( "KEY_inventory06" ) );

        SaveData.UserGame userGame = GlobalObjects.Instance.UD.data.game;
        UnitMaster unitMaster = GlobalObjects.Instance.UM;

        // 所持ユニット数
        string strNum = string.Format( msgMaster.GetText( "KEY_inventory03" ), GlobalObjects.Instance.UD.GetHaveAnimalCount( ), unitMaster.GetAnimalCount( ) );
        GameExtention.SetChildLabelText( objBase, "tx_kindNum_#c80000(008)", strNum );


        foreach( UnitMaster.UnitOrder order in unitMaster.GetOrderInventoryItems )
        {
            // order.ofs indexes the save's userUnitInfo array, so that array must cover every
            // offset the inventory order yields.
            SaveData.UserUnitInfo info = userGame.userUnitInfo[order.ofs];
            AssetUnitMaster.Data unit = unitMaster.GetData( info.unitId );

            //情報が無ければ表示しない
			if(unit.type != (int)UnitConstant.Type.Animal || info.have == false )
				continue;

            _AddItem( userGame, info, unit );
        }

        // グリッドポジションしを再計算
        RepositionItem();
    }

    /// <summary>
	/// 情報を追加.
	/// </summary>
	/// <param name="i_UserGame">User game.</param>
	/// <param name="i_UserUnitInfo">User unit info.</param>
	/// <param name="i_UnitMasterData">Unit master data.</param>
    private void _AddItem( SaveData.UserGame i_UserGame, SaveData.UserUnitInfo i_UserUnitInfo, AssetUnitMaster.Data i_UnitMasterData )
    {
        GameObject menuItem = AddMenuItem();

        ModalWarehouseItem modalMenuItem = menuItem.GetComponent<ModalWarehouseItem>();

        // メニューアイテムコールバック
        EventDelegate ed = new EventDelegate( this, "OnSelectMenu" );
        ed.parameters[0].value = i_UnitMasterData.unitId;
        ed.parameters[1].obj = menuItem;
        modalMenuItem.Setup( i_UserUnitInfo, ed );

        // 写真の貼り付け
        modalMenuItem.SetThumbnail( i_UnitMasterData.unitId );
    }

    public void OnSelectMenu( string i_unitId, Object i_menuItem )
    {
        AssetUnitMaster.Data data = GlobalObjects.Instance.UM.GetData( i_unitId );
        
        // Placing a unit needs Bait of at least costBait: with 40 bait and a cost of 50 the
        // warning shows and nothing is added, while with exactly 50 the unit is placed.
        if( GlobalObjects.Instance.UD.Bait < data.costBait )
        {
			GlobalObjects.Instance.GC.ShowWarning( GameController.Warning.ErrorBaitLess );
        }
        else
        {
            GlobalObjects.Instance.GC.AddUnit( i_unitId, GameUtility.getNowUT( ), true, true );
			GlobalObjects.Instance.UD.SaveData();
		    GlobalObjects.Instance.SE.Play( (int)AudioController.Motion.PutMonster );
		}
		
        // This runs after both branches, so every row, not only the one clicked, works out again
        // whether its put button or its placed mark shows.
        _UpdateMenuItems( );
    }


	/// <summary>
	/// メニューアイテムの表示状態を更新.
	/// </summary>
	protected void _UpdateMenuItems()
	{
        _ExcecuteMenuItem( (g) =>
        {
            ModalWarehouseItem menu = g.GetComponent<ModalWarehouseItem>( );
            if ( menu != null )
            {
                menu.UpdatePutButton( );
            }
        } );
    }


    /// <summary>
    /// 左へページをめくる.
    /// </summary>
    public void OnPageLeft()
    {
        // OnPageLeft and OnPageRight differ only in the sign passed to Scroll, 1 against -1, and
        // both play the change sound afterward.
        ScrollViewObject.GetComponent<UIScrollView>().Scroll( 1.0f );
        PlaySeChange();
    }

	/// <summary>
	/// 右へページをめくる.
	/// </summary>
    public void OnPageRight()
    {
        ScrollViewObject.GetComponent<UIScrollView>().Scroll( -1.0f );
        PlaySeChange();
    }
}
