using System;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Text;
using UnityEngine.Purchasing.Security;

namespace UnityIAP
{
	// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
	public class Purchaser : MonoBehaviour, IStoreListener
	{
		/// <summary>
		/// Static so the state outlives this component. A new instance's Start reuses the existing
		/// controller instead of initializing again.
		/// </summary>
		private static IStoreController m_StoreController;          // The Unity Purchasing system.
		private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
		private static IAppleExtensions m_AppleExtensions;

		/// <summary>
		/// Only one purchase's callbacks are held at a time; a new BuyProductID replaces them.
		/// </summary>
		private static Func<Product,bool> m_success_callback = null;
		private static Action<Product,PurchaseFailureReason> m_failed_callback = null;

		private Product m_LastProduct;
		/// <summary>
		/// Incremented per purchase to build the payload passed to InitiatePurchase, e.g. "index1",
		/// then "index2".
		/// </summary>
		private int m_count = 0;
		private bool m_isInitializeError = false;

		private static bool IsRestoreFrag
		{
			get;
			set;
		}

		
		/// <summary>
		/// App's legs at Start().
		/// A BuildConfiguration will be created and UnityPurchase.Initialize(this,Configuration) will be called.
		/// </summary>
		void Start()
		{
			// If we haven't set up the Unity Purchasing reference
			if (m_StoreController == null)
			{
				// Initialize Unity Connect Purchasing
				InitializePurchasing();
			}
			else {
				_printHeader();
				foreach( var l_item in m_StoreController.products.all)
				{
					_dumpProduct( l_item , false );
				}
			}
		}

		/// <summary>
		/// We put together a list of existing IAP products.
		/// We pass setup information to the UnityPurchase class, and activate the Listener.
		/// </summary>
		public void InitializePurchasing()
		{
			// Returns once a controller exists. After a failure the error flag is cleared below so
			// initialization can be retried.
			if (IsInitialized(false))
			{
				return;
			}

			m_isInitializeError = false;

			var module = StandardPurchasingModule.Instance();
			var builder = ConfigurationBuilder.Instance(module);

			var data = Game.GlobalObjects.Instance.UM;

			data.Foreach((_i,_unit) => 
			{
				// Registers only shop units with a coin price of 0 and product ids for both
				// stores, as non-consumables keyed by unityId.
				if( _unit.isShop && _unit.coin == 0 && _unit.andProduct.productId != null && _unit.iOsProduct.productId != null)
				{
					string s = string.Empty;

					IDs ids = new IDs
					{
						{ _unit.iOsProduct.productId + s, AppleAppStore.Name },
						{ _unit.andProduct.productId + s, GooglePlay.Name },
					};
					builder.AddProduct( _unit.unityId , ProductType.NonConsumable, ids);
				}
			});

			// Off iOS the restore flag starts true, so purchases delivered after startup are
			// recorded as restored. On iOS only RestorePurchases sets it.
			IsRestoreFrag = (Application.platform != RuntimePlatform.IPhonePlayer);

			UnityPurchasing.Initialize(this, builder);
		}
		/// <summary>
		/// Returns whether setting is complete.
		/// </summary>
		/// <returns>true: Setup Complete, false : Incomplete.</returns>
		public bool IsInitialized(bool isErrorOK)
		{
			if(isErrorOK)
			{
				// With isErrorOK, a failed initialization also counts as finished, so callers can
				// stop waiting.
				return( m_isInitializeError || ((m_StoreController != null) && (m_StoreExtensionProvider != null)));
			}
			// Initialize already completed?
			return (m_StoreController != null && m_StoreExtensionProvider != null);
		}

		// Call to buy product
		/// <summary>
		/// Make payment productID
		/// </summary>
		/// <param name="productId">Product identifier..</param>
		public void BuyProductID(string productId , Func<Product,bool> success_callback = null, Action<Product,PurchaseFailureReason> failed_callback = null )
		{
			if( m_success_callback != null)
			{

			}
			if( m_failed_callback != null)
			{

			}
			try
			{
				if (IsInitialized(false))
				{
					// ID from the store-specific product identifier to get the product object you need.

					var product = m_StoreController.products.WithID( productId );
					m_LastProduct = product;
					// Add-on which can reach the payment for the goods is valid?
					if (product != null && product.availableToPurchase)
					{
						// Callbacks are stored only once a purchase actually starts. Failures
						// before that go straight to failed_callback and leave any stored
						// callbacks untouched.
						m_success_callback = success_callback;
						m_failed_callback = failed_callback;
						m_count++;
						m_StoreController.InitiatePurchase(product , "index"+m_count.ToString() );
						return;
					}
				}
			}
			catch (Exception)
			{
				
			}

			if( failed_callback != null)
			{
				// Any failure to start is reported as DuplicateTransaction with a null product.
				// This covers not initialized, an unknown or unavailable product, and an
				// exception.
				failed_callback(null , PurchaseFailureReason.DuplicateTransaction);
			}
		}

		/// <summary>
		/// Try to do a restore purchase
		/// </summary>
		public void RestorePurchases(Action<bool> i_resultFunc)
		{
			// Check if initialized
			if (!IsInitialized(false))
			{
				return;
			}
			IsRestoreFrag = true;
			// Only iOS asks the store to restore. Other platforms report true at once.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{	// iOS
				var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

				// true:The purchase was successful at least one item ,false:For some reason, failure
				apple.RestoreTransactions( (result) => 
				{
					i_resultFunc( result );
				});
			}
			else
			{
				i_resultFunc( true );
			}
		}

		/// <summary>
		/// Gets the product.(Unix version)
		/// </summary>
		/// <returns>The product.</returns>
		/// <param name="productId">Product identifier.</param>
		public Product getProduct(string productId)
		{
			if (IsInitialized(false))
			{
				foreach( var item in m_StoreController.products.all)
				{
					// Matches the store-independent id, which is the unityId given to AddProduct.
					if( item.definition.id == productId )
					{
						return item;
					}
				}
			}
			return null;
		}

		#region( IStoreListener - InterfaceExplicitMember )
		/// <summary>
		/// Setup processing was completed.
		/// </summary>
		/// <param name="controller">Controller.</param>
		/// <param name="extensions">Extensions.</param>
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			// reference to both the Apple and Google extensions
			m_StoreController = controller;
			m_StoreExtensionProvider = extensions;
			// The Apple extension is fetched on every platform, and a restore is requested right
			// after initialization.
			m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();

			// iOS Extensions.NET
			m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
			m_AppleExtensions.RestoreTransactions(OnTransactionsRestored);

			_printHeader();
			foreach( var item in controller.products.all)
			{
				// _dumpProduct calls are removed from builds without DEBUG_LOG.
				_dumpProduct( item , false);
			}

			// Success is recorded only after the controller and extensions are stored.
			Game.GlobalObjects.Instance.UD.PurchaserState = Game.UserData.PurchaserStateNo.Succeed;
		}

		/// <summary>
		/// Setup processing was failed.
		/// </summary>
		/// <param name="error">Error.</param>
		public void OnInitializeFailed(InitializationFailureReason error)
		{
			switch( error)
			{
			case InitializationFailureReason.AppNotKnown:
				// App not registered
				Game.GlobalObjects.Instance.UD.PurchaserState = Game.UserData.PurchaserStateNo.InitializeFailed;
				break;
			case InitializationFailureReason.PurchasingUnavailable:
				// Disable IAP
				Game.GlobalObjects.Instance.UD.PurchaserState = Game.UserData.PurchaserStateNo.PurchasingUnavailable;
				break;
			case InitializationFailureReason.NoProductsAvailable:
				// No products to purchase.
				Game.GlobalObjects.Instance.UD.PurchaserState = Game.UserData.PurchaserStateNo.InitializeFailed;
				break;
			}



		// Set for every failure reason, including ones without a case above, which leave
		// PurchaserState unchanged.
		m_isInitializeError = true;
		}
		
		/// <summary>
		/// Perform post-processing case of success and payment
		/// You'll grant the reward of any purchase is successful, 
		/// payment is complete, to the transaction will continue to wait for confirmation 
		/// is also possible to access the store-specific extension.
		/// </summary>
		/// <returns>The purchase.</returns>
		/// <param name="args">Arguments.</param>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			bool validPurchase = true; // Presumed valid for testing purposes.
		
			// Google Play & Apple App Store Unity Codeless IAP Receipt Validation.

			var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
			
			try
			{
				// Let's validate the receipt and paging.
				var result = validator.Validate(args.purchasedProduct.receipt);

				foreach (IPurchaseReceipt productReceipt in result) {
				}
				// A callback from BuyProductID decides the outcome. Returning false leaves the
				// purchase Pending until ConfirmPendingPurchase.
				if(m_success_callback != null)
				{


					validPurchase = m_success_callback( args.purchasedProduct );
				}
				else
				{
					// With no callback, for example a restore or a purchase delivered at startup,
					// the unit is granted directly through its unityId and the save is marked
					// modified.
					Game.AssetUnitMaster.Data data = Game.GlobalObjects.Instance.UM.GetDataFromUnityID( args.purchasedProduct.definition.id );
					if( data != null)
					{

						Game.SaveData.UserUnitInfo info = Game.GlobalObjects.Instance.UD.GetUnitInfo( data.unitId );
						if( info != null )
						{
							info.have = true;

							Game.GlobalObjects.Instance.UD.Modify = true;
						}
					}
					
					// Records in the save config that this grant came while the restore flag was
					// on.
					if(IsRestoreFrag == true)
					{
						Game.GlobalObjects.Instance.UD.data.conf.isRestoreData = true;
						Game.GlobalObjects.Instance.UD.Modify = true;
					}
				}
			}
			catch (IAPSecurityException)
			{
			}
			
			
			


			// Callbacks are cleared only on Complete, so a Pending result keeps them.
			if (validPurchase)
			{

				m_success_callback = null;
				m_failed_callback = null;

				return PurchaseProcessingResult.Complete;
			}
			else
			{
				return PurchaseProcessingResult.Pending;
			}
		}
		
		/// <summary>
		/// Perform post-processing case of failure in settlement.
		/// (Error display)
		/// Cancellation of purchase, in case of failure of reasons such as communication.
		/// </summary>
		/// <param name="product">Product.</param>
		/// <param name="failureReason">Failure reason.</param>
		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			switch(failureReason)
			{
			case PurchaseFailureReason.ExistingPurchasePending:		// 保留中の購入
				break;
			case PurchaseFailureReason.PaymentDeclined:				// お支払いが拒否されました。
				break;
			case PurchaseFailureReason.PurchasingUnavailable:		// 購入直線が使用できません。
				break;
			case PurchaseFailureReason.SignatureInvalid:			// 署名無効
				break;
			case PurchaseFailureReason.ProductUnavailable:			// 商品使用不能
				break;
			case PurchaseFailureReason.DuplicateTransaction:		// 取引の重複
				break;
			case PurchaseFailureReason.UserCancelled:				// ユーザーによるキャンセル
				break;
			}
			// Both callbacks are cleared after any failure, so the next BuyProductID starts with
			// none.
			if(m_failed_callback != null)
			{
				m_failed_callback( product , failureReason );
			}

			m_success_callback = null;
			m_failed_callback = null;
		}
		#endregion

		/// <summary>
		/// Reflects OnInitialized payment of the kickback applications.
		/// </summary>
		/// <param name="item">Item.</param>
		private void OnDeferred(Product item) {
		}

		/// <summary>
		/// Returned in the callback while restore execution.
		/// </summary>
		/// <param name="success">
		///		Apple:	Successful at least purchase one item.
		///		Google:	
		/// </param>
		private void OnTransactionsRestored(bool success){
		}

		/// <summary>
		/// print header
		/// </summary>
		private void _printHeader()
		{
			
		}
		/// <summary>
		/// dump of the product
		/// </summary>
		/// <param name="item">Item.</param>
		[System.Diagnostics.Conditional ("DEBUG_LOG")]
		private void _dumpProduct( Product item , bool isHeader = true)
		{
			if( item == null)
			{
				return;
			}

			if(isHeader == true)
			{
				_printHeader();
			}
		}

		/// <summary>
		/// Confirm pending purchase.
		/// </summary>
		public void ConfirmPendingPurchase() {
			// Confirms the product from the latest BuyProductID lookup, whether or not that
			// purchase started.
			if (m_LastProduct != null) {
				m_StoreController.ConfirmPendingPurchase( m_LastProduct );
			}
		}

		/// <summary>
		/// Replace En the to.
		/// </summary>
		/// <returns>The replace En the to.</returns>
		/// <param name="i_str">Out of string ~</param>
		public string ReplaceEntoEn( String i_str )
		{
			byte[] l_tokenTarget = {
				0xC2,0xA5,
			};

			// Backslash and the byte sequence above, decoded as UTF-8, both become the full-width
			// yen sign, and the full-width dollar becomes the ASCII dollar.
			return i_str.Replace( "\\",  "￥")
					.Replace( Encoding.UTF8.GetString( l_tokenTarget ), "￥" )
					.Replace( "＄" , "$" );
		}
	}
}
