/*
 * One shop list entry. Setup looks up the unit, chooses between a coin price and a store price,
 * and picks which price or disabled sprite to show. It then wires the buy button to the shop's
 * selection delegate. _UpdateBuyButton decides which object is visible and sets _BuyButton, which
 * is null when nothing can be bought. BuyBait plays a one-second completion effect, disables the
 * button for that time and then re-checks whether the item can be bought.
 */
using UnityEngine;
using System.Collections;
using Game;
using UnityIAP;

//==================================================================
// ModalShopItem
// ショップアイテム.
//==================================================================
public class ModalShopItem : ModalScrollViewItem
{
	AssetUnitMaster.Data m_AssetUnitMaster;
	public bool IsCoin { get; private set; }
	public int Coin { get; private set; }
	public string CoinString { get; private set; }

	string m_textKey;

	protected GameObject _BuyButton { get; private set; }

	public void Setup(
		SaveData.UserUnitInfo i_UserUnitInfo,
		EventDelegate i_eventDelegate)
	{
		// GetData Unit Information
		m_AssetUnitMaster = GlobalObjects.Instance.UM.GetData(i_UserUnitInfo.unitId);

		MessageData msg = GlobalObjects.Instance.MsgMaster;
		// Any coin price above zero makes this a coin item; a price of zero means a store product.
		IsCoin = m_AssetUnitMaster.coin > 0;

		string text = string.Format(msg.GetText("KEY_shop03"), m_AssetUnitMaster.name);
		GameExtention.SetChildTagLabelText(gameObject, "Name", text);
		
		if (IsCoin)
		{
			m_textKey = "KEY_shop04";
			Coin = m_AssetUnitMaster.coin;
			CoinString = Coin.ToString();
		}
		else
		{
			m_textKey = "KEY_shop04_A";
			Purchaser purchaser = GlobalObjects.Instance.IapPurchaser;

			UnityEngine.Purchasing.Product product = purchaser.getProduct(m_AssetUnitMaster.unityId);
			// If the product is missing, consumable or already receipted, CoinString is not set
			// here, so _UpdateBuyButton shows the disabled sprite.
			if (product != null)
			{
				if ((product.definition.type == UnityEngine.Purchasing.ProductType.NonConsumable) &&
				    (product.hasReceipt == false))
				{
					// The store price is truncated to an int, so 1.99 becomes 1.
					Coin = (int)product.metadata.localizedPrice;
					CoinString = purchaser.ReplaceEntoEn(product.metadata.localizedPriceString);
				}
			}
		}

		_UpdateBuyButton();

		_ChargeCompleteObject.SetActive(false);

		// The click is wired only when a price button is visible.
		if (_BuyButton != null)
		{
			text = string.Format(msg.GetText(m_textKey), CoinString);
			GameExtention.SetChildTagLabelText(_BuyButton, "Num", text);
			
			UIButton script = GameExtention.FindChildTag(_BuyButton, "ScrollItem").GetComponent<UIButton>();
			script.isEnabled = _IsBuyButtonEnable;
			script.onClick.Add(i_eventDelegate);
		}
	}

	public void BuyBait()
	{
		StartCoroutine("_BuyBait");
	}

	System.Collections.IEnumerator _BuyBait()
	{
		UIPlayTween _UIPlayTween = _ChargeCompleteObject.GetComponent<UIPlayTween>();
		_ChargeCompleteObject.SetActive(true);
		_UIPlayTween.Play(true);
		
		UIButton _UIButton = GameExtention.FindChildTag(_BuyButton, "ScrollItem").GetComponent<UIButton>();
		_UIButton.isEnabled = false;

		// The button stays disabled during the one-second effect, so the bait cannot be bought
		// again mid-animation.
		yield return new WaitForSeconds(1.0f);

		_ChargeCompleteObject.SetActive(false);
		_UIButton.isEnabled = _IsBuyButtonEnable;
		// This runs again so the disabled sprite appears if coins fell below the price or the bait
		// limit was reached.
		_UpdateBuyButton();
	}
	
	void _UpdateBuyButton()
	{
		GameObject PriceObj = GameExtention.FindChild(gameObject, "Price(005)");
		GameObject PriceCoinObj = GameExtention.FindChild(gameObject, "PriceCoin(001)");
		
		bool nowFlag = false;
		bool priceFlag = false;
		bool coinFlag = IsCoin;

		// スプライト全部表示している方が、メモリの無駄遣いなので、
		// 表示するスプライトを選別する
		GameObject DisableObj;
		if (GO.LangType == GlobalObjects.LanguageType.JaJP)
		{
			DisableObj = GameExtention.FindChild(gameObject, "spr_00_Disable(009)");
		}
		else
		{
			DisableObj = GameExtention.FindChild(gameObject, "spr_00_DisableE(109)");
		}
		
		if (coinFlag)
		{
			if (_IsBuyButtonEnable)
			{
				// coin objが使用可能になるので
				_BuyButton = PriceCoinObj;
			}
			else
			{
				// For a coin item the user cannot buy, the disabled sprite is shown and _BuyButton
				// is cleared.
				nowFlag = true;
				coinFlag = false;
				_BuyButton = null;
			}
		}
		else
		{
			
			// For a store item, the disabled sprite shows when Setup set no price string.
			nowFlag = CoinString == null;
			priceFlag = !nowFlag;

			_BuyButton = !nowFlag ? PriceObj : null;
		}
		
		// 切り替え
		DisableObj.SetActive(nowFlag);
		PriceObj.SetActive(priceFlag);
		PriceCoinObj.SetActive(coinFlag);
	}
	
	bool _IsBuyButtonEnable
	{
		get 
		{
			// Store items are always enabled. Coin items need UD.Coin at or above the price, so a
			// price of 300 with 250 coins is disabled. Bait is also disabled once UD.Bait reaches
			// 5000.
			if (IsCoin == false) 
			{
				return true;
			}
			else
			{
				if(m_AssetUnitMaster.type == (int)UnitConstant.Type.Bait)
				{
					// バイトならば
					if(GlobalObjects.Instance.UD.Bait >= 5000)
					{
						return false;
					}
				}
				return (GlobalObjects.Instance.UD.Coin >= Coin);
			}
		}
	}
	
	GameObject m_ChargeCompleteObject;

	GameObject _ChargeCompleteObject
	{
		get
		{
			if (m_ChargeCompleteObject == null)
			{
				// The lookup is cached after the first find, so later reads skip the child search.
				m_ChargeCompleteObject = GameExtention.FindChild(gameObject, "tx_ChargeComplete_#c80000(011)");
			}
			return m_ChargeCompleteObject;
		}
	}
}
