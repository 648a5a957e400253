/*
 * Extends the modal with an NGUI scroll view whose Grid child holds menu items cloned from a
 * prefab. Awake points each ScrollItem-tagged part of the item prefab at this scroll view, hides
 * both page buttons, and works out how many rows fit in the panel. Items are added under the Grid
 * with the name ItemIndex followed by a three-digit running number, and GetMenuItem and
 * _ExcecuteMenuItem find them again by that name.
 */
using UnityEngine;
public class ModalScrollView : ModalBase {

	public GameObject prefabItemMenu;	//!< メニューアイテムのプレハブ
	public GameObject prefabThumbnail;	//!< サムネイルのプレハブ
	public GameObject scrollViewObject;	//!< スクロールビューのフレームゲームオブジェクト

	[SerializeField]	//!< 追加したアイテム数
	private int m_itemCount = 0;	//!< アイテムカウント

	[SerializeField]	//!< 左右もしくは上下にドラッグしたときにページ動作する量
	protected short m_pageCost = 3;

	private GameObject m_scrollViewContainer;
	private GameObject m_leftPageButton;
	private GameObject m_rightPageButton;

	protected const string MenuItemName = "ItemIndex";	//!< アイテムインデックス番号名


	protected override void _OnAwake() {
		base._OnAwake();

		UIScrollView tmpUIScrollView = ScrollViewObject.GetComponent<UIScrollView>();
		if( prefabItemMenu != null )
		{
			// This changes the prefab reference's tagged children before any item is cloned, so
			// items made from it drag this modal's scroll view.
			prefabItemMenu.ExecuteChildTags("ScrollItem", (GameObject _g)=>{
				UIDragScrollView dsv = _g.GetComponent<UIDragScrollView>();						//!< UIDragScrollViewの取得
				if(dsv != null) {
					dsv.scrollView = tmpUIScrollView;											//!< 全メニューアイテムのUIDragScrollView.scrollViewを親だったスクロールビューに設定
				}	//! if(dsv != null)
			});
		}

		LeftPageButton.SetActive( false );
		RightPageButton.SetActive( false );

		var grid = ScrollViewObject.GetFindChildAndComponent<UIGrid>("Grid");
		UIPanel panel = ScrollViewObject.GetComponent<UIPanel>();
		// Rows per page are the panel height divided by the grid cell height, truncated. Example:
		// height 400 and cellHeight 120 give 3; a panel shorter than one cell gives 0, which is
		// raised to 1. This overwrites the serialized value.
		m_pageCost = (short)(panel.height / grid.cellHeight);

		if(m_pageCost < 1) {							//!< 一応、ページ送りの最低値の制限
			m_pageCost = 1;
		}
	}

	protected GameObject AddMenuItem() {
		GameObject addObj = NGUITools.AddChild(ScrollViewInFrame, prefabItemMenu);
		// The post-increment names the first item ItemIndex000 and leaves MenuCount equal to the
		// number of items added.
		addObj.name = MakeItemName(MenuCount++);

		return addObj;
	}

	//!< メニューアイテムに追加した番号を返す
	public int MenuCount {
		get{return m_itemCount;}
		set{m_itemCount = value;}
	}

	protected string MakeItemName(int i_menuItemIndex) {
		// D3 pads to three digits, so index 7 gives ItemIndex007; from 1000 on, the name simply
		// has four digits.
		return MenuItemName + string.Format( "{0:D3}", i_menuItemIndex );
	}

	protected GameObject ScrollViewObject {
		get {
			DebugUtility.Assert(scrollViewObject != null, "スクロールビューが設定されてません");
			return scrollViewObject;
		}
	}

	protected GameObject ScrollViewInFrame {
		get {
			if(m_scrollViewContainer != null) {
				return m_scrollViewContainer;
			}

			// The Grid child is looked up once and cached, and the assignment's value is returned.
			return m_scrollViewContainer = GameExtention.FindChild(ScrollViewObject, "Grid");
		}
	}

	// 特に指定なしで並べ直し
	protected void RepositionItem() {
		UIGrid grid = ScrollViewObject.GetFindChildAndComponent<UIGrid>("Grid");
		UIScrollView scrollView = ScrollViewObject.GetComponent<UIScrollView>();

		grid.Reposition();
		// After the grid lays out its children again, the scroll returns to its start, and the
		// object's local Y is set to the negated clip offset Y.
		scrollView.SetDragAmount(0.0f, 0.0f, false);

		ScrollViewObject.transform.SetLocalPositionY(-scrollView.panel.clipOffset.y);
	}

	//!< 作成してあるMenuItemをインデックス番号を指定して返す
	public GameObject GetMenuItem(int i_menuItemIndex) {

		// Transform.Find matches a direct child's name, so only items under Grid named by
		// MakeItemName are found, and an unknown index returns null.
		var t = ScrollViewInFrame.transform.Find(MakeItemName(i_menuItemIndex));
		if(t == null) {
			return null;
		}

		return t.gameObject;
	}

	//!< メニューアイテムにサムネイル追加
	protected GameObject SetMenuThumbnail(GameObject i_menuItem, string i_unitId) {
		// 親構わずアイテム
		return SetThumbnail(i_menuItem, i_unitId);
	}

	#region 右左ボタン
	public GameObject LeftPageButton {
		get {
			if(m_leftPageButton == null) {
				m_leftPageButton = GameExtention.FindChildTag(gameObject, "Left");
			}
			return m_leftPageButton;
		}
	}
	public GameObject RightPageButton {
		get {
			if(m_rightPageButton == null) {
				m_rightPageButton = GameExtention.FindChildTag(gameObject, "Right");
			}
			return m_rightPageButton;
		}
	}
	#endregion

	// アイテムメニューだけ実行する
	protected void _ExcecuteMenuItem(System.Action<GameObject> i_action) {
		foreach(Transform t in ScrollViewInFrame.transform) {
			// Any child whose name contains ItemIndex is passed to i_action; other children of the
			// Grid are skipped.
			if(t.name.IndexOf(MenuItemName) >= 0) {
				i_action(t.gameObject);
			}
		}
	}
}
