/*
 * Shop modal that builds a scrolling list of units and handles coin and in-app purchases. Setting
 * ShopItemUpdate starts a three-step rebuild, one step per _OnUpdate: clear the list, wait for the
 * purchaser and add the visible items, then reposition and stop. Coin purchases go through
 * gc.BuyBait or gc.BuyAnimal; other items go through the in-app purchaser with success and failure
 * delegates. A successful animal or in-app purchase shows a completion modal and starts another
 * rebuild.
 */
using UnityEngine;
using Game;

//==================================================================
// ModalShop
// ショップ
//==================================================================
public class ModalShop : ModalScrollView
{
	// ------------------------------- Protected
	bool ShopItemUpdate
	{
		// Setting this to true also rewinds to step 0, so a request made during a rebuild starts
		// over from the clearing step.
		set { m_isShopItemUpdate = value; if (m_isShopItemUpdate)	{ m_shopItemUpdateStep = 0; } }
		get { return m_isShopItemUpdate; }
	}
	bool m_isShopItemUpdate = false;
	int m_shopItemUpdateStep = 0;

	public int pageScrollNum = 3;

	protected override void _OnStart()
	{
		base._OnStart();

		MessageData msg = GlobalObjects.Instance.MsgMaster;
		GameExtention.SetChildLabelText(Base, "tx_caption_#442200(002)", msg.GetText("KEY_shop01"));
		GameExtention.SetChildLabelText(Base, "tx_body_#442200(008)", msg.GetText("KEY_shop02"));
		GameExtention.SetChildLabelText(Base, "txg_BtnFontA00_ac(011)", msg.GetText("KEY_shop08"));

		ScrollViewObject.GetComponent<UIScrollView>().ResetPosition();

		// This button is shown only when the language type is JaJP.
		GameExtention.FindChild(Base, "btn_00_btnTokushouhou(001)").SetActive(GO.LangType == GlobalObjects.LanguageType.JaJP);

		ShopItemUpdate = true;
	}
	
	protected override void _OnUpdate()
	{
		base._OnUpdate();

		if(ShopItemUpdate)
		{
			RenewalShopItemList();
		}
	}

	public void RenewalShopItemList()
	{
		UnityIAP.Purchaser purchaser = GlobalObjects.Instance.IapPurchaser;
		SaveData.UserGame userGame = GlobalObjects.Instance.UD.data.game;
		UnitMaster orderMaster = GlobalObjects.Instance.UM;
		
		switch (m_shopItemUpdateStep)
		{
		case 0:
			GameExtention.ClearChildAllTypeScrollMenu(ScrollViewInFrame);
			MenuCount = 0;
			m_shopItemUpdateStep++;
			break;
		case 1:
			// Step 1 returns every frame until IsInitialized(true) reports true.
			// IsInitialized(false) then decides whether store products can be queried.
			if (!purchaser.IsInitialized(true))
			{
				return;
			}

			bool purchaser_available = purchaser.IsInitialized(false);

			foreach (UnitMaster.UnitOrder order in orderMaster.GetOrderShopItems)
			{
				// order.ofs indexes the user's unit info list, and the master data is then looked
				// up by that entry's unitId.
				SaveData.UserUnitInfo userUnitInfo = userGame.userUnitInfo[order.ofs];
				AssetUnitMaster.Data unitMasterData = orderMaster.GetData(userUnitInfo.unitId);

				// An item is visible if it is a shop unit the user does not yet own, or if it is
				// of the Bait type, whether owned or not.
				bool is_display = (unitMasterData.isShop && (userUnitInfo.have == false)) || (unitMasterData.type == (int)UnitConstant.Type.Bait);
				// A zero coin price together with a store id means an in-app product. Such an item
				// is hidden when the purchaser is unavailable. When its product is found, it is
				// shown only if it is non-consumable and has no receipt, and a receipt marks the
				// unit as owned and flags the data for saving. If no product is found, the earlier
				// visibility stands.
				if(is_display && unitMasterData.coin == 0 && unitMasterData.unityId.Length > 0)
				{
					if(purchaser_available)
					{					
						UnityEngine.Purchasing.Product product = purchaser.getProduct(unitMasterData.unityId);

						if (product != null)
						{
							is_display = ((product.definition.type == UnityEngine.Purchasing.ProductType.NonConsumable) &&
								(product.hasReceipt == false));
							if(product.hasReceipt)
							{
								userUnitInfo.have = true;
								GlobalObjects.Instance.UD.Modify = true;
							}
						}
					}
					else
					{
						is_display = false;
					}
				}

				if (is_display)
				{
					_AddItem(userGame, userUnitInfo, unitMasterData);
				}
			}

			m_shopItemUpdateStep++;
			break;
		case 2:
			RepositionItem();
			ShopItemUpdate = false;
			break;
		}
	}

	void _AddItem(SaveData.UserGame i_UserGame, SaveData.UserUnitInfo i_UserUnitInfo, AssetUnitMaster.Data i_UnitMasterData)
	{
		GameObject g = AddMenuItem();
		ModalShopItem script = g.GetComponent<ModalShopItem>();

		EventDelegate execFunction = new EventDelegate(this, "OnSelectMenu");
		// Parameters 0 and 1 fill OnSelectMenu's unit id and menu item arguments.
		execFunction.parameters[0].value = i_UnitMasterData.unitId;
		execFunction.parameters[1].obj = g;
		
		script.Setup(i_UserUnitInfo, execFunction);
		script.SetThumbnail(i_UnitMasterData.unitId);
	}

	// ------------------------------- public
	
	//----------------------------------------------------
	// メニューアイテム選択時のコールバック
	//----------------------------------------------------
	public void OnSelectMenu(string i_unitId, Object i_menuItem)
	{
		AssetUnitMaster.Data unitMasterData = GlobalObjects.Instance.UM.GetData(i_unitId);

		GameController gc = GlobalObjects.Instance.GC;		// GameObjectキャッシュ

		ModalShopItem item_script = ((GameObject)i_menuItem).GetComponent<ModalShopItem>();
		if (item_script.IsCoin)
		{
			if (unitMasterData.type == (int)UnitConstant.Type.Bait)
			{
				int result = gc.BuyBait(unitMasterData);
				// A result of 0 means success, -1001 shows an unknown-error warning, and any other
				// result does nothing here.
				if (result == 0)
				{
					GlobalObjects.Instance.SE.Play(9);
					item_script.BuyBait();
				}
				else if (result == -1001)
				{
					GlobalObjects.Instance.GC.ShowWarning(GameController.Warning.ErrorUnknown);
				}
			}
			else
			{
				int result = gc.BuyAnimal(unitMasterData);
				if (result == 0)
				{
					GlobalObjects.Instance.SE.Play(9);
					_ShowBuyCompleteModal();
					// Bait stays listed and only plays its animation, while a bought animal
					// triggers a rebuild so that, once owned, it drops out of the list.
					ShopItemUpdate = true;
				}
				else if (result == -1001)
				{
					GlobalObjects.Instance.GC.ShowWarning(GameController.Warning.ErrorUnknown);
				}
			}
		}
		else
		{
			// IsNoTitleBack stays true until the purchase fails or the completion modal reports a
			// result.
			GO.IsNoTitleBack = true;
			_beginShopMode();

			GlobalObjects.Instance.IapPurchaser.BuyProductID(
				unitMasterData.unityId, 
				delegate(UnityEngine.Purchasing.Product product)     // Success.
				{
					GlobalObjects.Instance.SE.Play(9);

					AssetUnitMaster.Data _UnitMasterData = GlobalObjects.Instance.UM.GetDataFromUnityID(product.definition.id);

					SaveData.UserUnitInfo _UserUnitInfo = GlobalObjects.Instance.UD.GetUnitInfo(_UnitMasterData.unitId);
					// The owned flag and the save are applied once. A further success for a unit
					// already owned only shows the completion modal.
					if (_UserUnitInfo.have == false)
					{
						_UserUnitInfo.have = true;
						GlobalObjects.Instance.UD.Modify = true;
						GlobalObjects.Instance.UD.SaveData();
					}
					
					_endShopMode();
					_ShowBuyCompleteModal();
					
					ShopItemUpdate = true;
					return true;
				},
				delegate(UnityEngine.Purchasing.Product product, UnityEngine.Purchasing.PurchaseFailureReason failureReason) // Failed.
				{
					// A user cancel ends silently; any other failure shows the store network
					// warning.
					if (failureReason != UnityEngine.Purchasing.PurchaseFailureReason.UserCancelled)
					{
						GlobalObjects.Instance.GC.ShowWarning(GameController.Warning.ErrorNetwarkStore);
					}

					_endShopMode();
					GO.IsNoTitleBack = false;
				});
		}
	}

	public void OnTokushoho()
	{
		PlaySeButtonOn();
		
		Object.Instantiate(Resources.Load("Data/NGUI/Prefabs/00_common/ShopModalSCTL"));
	}
	//----------------------------------------------------
	// ボタンイベント
	//----------------------------------------------------
	public void OnPageLeft()
	{
		ScrollViewObject.GetComponent<UIScrollView>().Scroll(1.0f);
		PlaySeChange();
	}
	public void OnPageRight()
	{
		ScrollViewObject.GetComponent<UIScrollView>().Scroll(-1.0f);
		PlaySeChange();
	}

	void _ShowBuyCompleteModal()
	{
		GameObject modal = Instantiate(Resources.Load("Data/NGUI/Prefabs/00_common/ShopModal01")) as GameObject;
		ModalShopComplete script = modal.GetComponent<ModalShopComplete>();
		script.SetResultCallback((ModalBase i_modal, int result)=>{
			switch ((ModalShopComplete.ResultNo)result)
			{
			case ModalShopComplete.ResultNo.Back:			// 戻る
				break;
			case ModalShopComplete.ResultNo.Home:			// ホームへ戻る
				// Home also closes the shop through the base close, while Back leaves it open.
				base.OnClose();
				break;
			}

			GO.IsNoTitleBack = false;
		});
	}

	void _beginShopMode()
	{
	}

	void _endShopMode()
	{
	}
}
