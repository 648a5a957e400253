/*
 * Drives one warehouse row. Setup stores the unit's save info and master data, and switches the
 * placed mark to the ArrangedE sprite for any language other than Japanese. It also shows the new
 * tag for units with no recorded placements, sets the name and button text, and attaches the given
 * click delegate. UpdatePutButton then switches between the put button and the placed mark, and
 * the owning list calls it again after each placement.
 */
using UnityEngine;
using Game;

public class ModalWarehouseItem : ModalScrollViewItem
{
    /// <summary>
    /// Read by UpdatePutButton, so Setup must run before any refresh of this row.
    /// </summary>
    private SaveData.UserUnitInfo m_UserUnitInfo;

    private AssetUnitMaster.Data m_AssetUnitMaster;


    public  void    Setup( SaveData.UserUnitInfo i_UserUnitInfo, EventDelegate i_eventDelegate )
    {
        m_AssetUnitMaster = GlobalObjects.Instance.UM.GetData( i_UserUnitInfo.unitId );
        m_UserUnitInfo = i_UserUnitInfo;
        MessageData msgMaster = GlobalObjects.Instance.MsgMaster;
        if (GlobalObjects.Instance.LangType != GlobalObjects.LanguageType.JaJP)
        {
            AlreadyPutMark.GetComponent<UISprite>( ).spriteName = "ArrangedE";
        }

        GameObject newMark = GameExtention.FindChild( gameObject, "tx_new_#FF2600(009)" );

        // 初出ユニットの場合は初出表記を出す
        if( m_UserUnitInfo.lib.allCounts == 0 )
        {
            // An allCounts of 0 means no placement is recorded in this unit's library counts, so
            // the new tag is shown with its text.
            newMark.SetActive( true );
            GameExtention.SetLabelText( newMark, msgMaster.GetText( "KEY_inventory08" ) );
        }
        else
        {
            newMark.SetActive( false );
        }

        string name = string.Format( msgMaster.GetText( "KEY_inventory04" ), m_AssetUnitMaster.name );
        GameExtention.SetChildTagLabelText( gameObject, "Name", name );
        GameExtention.SetChildLabelText( gameObject, "txg_BtnFontA00_ac(002)", msgMaster.GetText("KEY_inventory07") );

        UIButton uiButton = PutButton.GetComponent<UIButton>();
        uiButton.onClick.Add( i_eventDelegate );
        UpdatePutButton();
    }


    /// <summary>
    /// These properties look up their children by name on each access instead of caching them, so
    /// the names must match the row prefab.
    /// </summary>
    public GameObject PutButton { get { return GameExtention.FindChild( gameObject, "btn_00_BtnBase04(003)" ); } }
    public GameObject PutButtonLabel { get { return GameExtention.FindChild( gameObject, "txg_BtnFontA00_ac(002)" ); } }
    public GameObject AlreadyPutMark { get { return GameExtention.FindChild( gameObject, "spr_00_Arranged(001)" ); } }


	/// <summary>
	/// 置くボタンの表示状態を更新.
	/// </summary>
	public void UpdatePutButton()
	{
        // A count of 0 means none of this unit is placed, so the put button and its label show;
        // any positive count, such as 1, hides them and shows the placed mark.
        if( m_UserUnitInfo.aliveCount == 0 )
        {
            PutButton.SetActive(true);
            PutButtonLabel.SetActive( true );
            AlreadyPutMark.SetActive( false );
        }
        else
        {
            PutButton.SetActive(false);
            PutButtonLabel.SetActive( false );
            AlreadyPutMark.SetActive( true );
        }
	}
}
