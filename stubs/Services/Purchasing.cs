// Stand-in for Unity IAP (UnityEngine.Purchasing and .Security), a billing service that can't be had
// here. The store initialises with the products the builder names, each at the stand-in's one price.
// A purchase answers unpaid (OnPurchaseFailed, PaymentDeclined) unless a test's own call sets
// StoreStandIn.Pays; then the store issues a receipt and hands the purchase to ProcessPurchase.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing {

	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason {
		PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
		UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
	}

	// Settings of the store stand-in. Only a test's own call may make purchases pay.
	public static class StoreStandIn {
		public static bool Pays;
		public static decimal Price = 120m;
		public static string PriceString = "\u00a5120";
	}

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}
	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product, string payload);
		void ConfirmPendingPurchase(Product product);
	}
	public interface IStoreExtension { }
	public interface IExtensionProvider {
		T GetExtension<T>() where T : IStoreExtension;
	}
	public interface IAppleExtensions : IStoreExtension {
		void RegisterPurchaseDeferredListener(Action<Product> callback);
		void RestoreTransactions(Action<bool> callback);
	}
	public interface IPurchasingModule { }

	public class ProductDefinition {
		public string id;
		public ProductType type;
	}
	public class ProductMetadata {
		public decimal localizedPrice;
		public string localizedPriceString;
	}
	public class Product {
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public bool availableToPurchase = true;
		public bool hasReceipt;
		public string receipt;
		public string transactionID;
	}
	public class ProductCollection {
		internal readonly List<Product> list = new List<Product>();

		public Product[] all {
			get { return list.ToArray(); }
		}
		public Product WithID(string id) {
			return list.Find(p => p.definition.id == id);
		}
	}
	public class PurchaseEventArgs {
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product p) {
			purchasedProduct = p;
		}
	}

	public static class AppleAppStore {
		public const string Name = "AppleAppStore";
	}
	public static class GooglePlay {
		public const string Name = "GooglePlay";
	}

	public class IDs : IEnumerable {
		readonly Dictionary<string, string> ids = new Dictionary<string, string>();

		public void Add(string id, params string[] stores) {
			foreach (string store in stores) {
				ids[store] = id;
			}
		}
		public IEnumerator GetEnumerator() {
			return ids.GetEnumerator();
		}
	}

	public class StandardPurchasingModule : IPurchasingModule {
		public static StandardPurchasingModule Instance() {
			return new StandardPurchasingModule();
		}
	}

	public class ConfigurationBuilder {
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule module) {
			return new ConfigurationBuilder();
		}
		/// <summary>
		/// The store IDs are ignored and each product keeps its own id; Unity IAP uses the ID given
		/// for the store in use.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) {
			products.Add(new ProductDefinition { id = id, type = type });
			return this;
		}
	}

	public static class UnityPurchasing {
		// The store answers on a later frame, as the service does.
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			var store = new StandInStore(listener);
			foreach (ProductDefinition d in builder.products) {
				store.products.list.Add(new Product {
					definition = d,
					metadata = new ProductMetadata { localizedPrice = StoreStandIn.Price, localizedPriceString = StoreStandIn.PriceString }
				});
			}
			EngineLoop.Later(0.0f, () => {
				if (store.products.list.Count == 0) {
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				} else {
					Debug.Log("[store] initialised with " + store.products.list.Count + " products");
					listener.OnInitialized(store, store);
				}
			});
		}
	}

	class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions {
		readonly IStoreListener listener;
		readonly List<Product> pending = new List<Product>();
		int transactions;

		public ProductCollection products { get; } = new ProductCollection();

		public StandInStore(IStoreListener listener) {
			this.listener = listener;
		}

		public void InitiatePurchase(Product product, string payload) {
			Debug.Log("[store] purchase of " + product.definition.id + (StoreStandIn.Pays ? ": paid" : ": unpaid"));
			EngineLoop.Later(0.0f, () => {
				if (!StoreStandIn.Pays) {
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.transactionID = "T" + (++transactions);
				// The receipt holds Store, TransactionID and ProductID, where Unity IAP's receipt
				// holds Store, TransactionID and Payload, the store's own receipt.
				product.receipt = JsonSerializer.Serialize(new Dictionary<string, string> {
					{ "Store", "StandIn" }, { "TransactionID", product.transactionID }, { "ProductID", product.definition.id }
				});
				Process(product);
			});
		}

		void Process(Product product) {
			if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete) {
				product.hasReceipt = true;
				pending.Remove(product);
			} else if (!pending.Contains(product)) {
				pending.Add(product);
			}
		}

		public void ConfirmPendingPurchase(Product product) {
			if (product != null && pending.Remove(product)) {
				product.hasReceipt = true;
			}
		}

		public T GetExtension<T>() where T : IStoreExtension {
			return (T)(object)this;
		}

		/// <summary>
		/// Empty body: no deferred purchase is ever reported, while Unity IAP calls back when an
		/// App Store purchase is deferred.
		/// </summary>
		public void RegisterPurchaseDeferredListener(Action<Product> callback) { }

		// Hands each purchase the store holds to ProcessPurchase again, then answers.
		public void RestoreTransactions(Action<bool> callback) {
			EngineLoop.Later(0.0f, () => {
				// Consumables that hold a receipt are handed back too; the App Store restores only
				// non-consumable products and subscriptions.
				foreach (Product p in products.list) {
					if (p.hasReceipt) {
						Process(p);
					}
				}
				callback(true);
			});
		}
	}
}

namespace UnityEngine.Purchasing.Security {

	public class IAPSecurityException : Exception {
		public IAPSecurityException(string message) : base(message) { }
	}

	public interface IPurchaseReceipt {
		string productID { get; }
		string transactionID { get; }
	}

	class StandInReceipt : IPurchaseReceipt {
		public string productID { get; set; }
		public string transactionID { get; set; }
	}

	// The key holders the store's tools generate for the validator; the stand-in's hold no key.
	public static class GooglePlayTangle {
		public static byte[] Data() {
			return new byte[0];
		}
	}
	public static class AppleTangle {
		public static byte[] Data() {
			return new byte[0];
		}
	}

	// Checks that a receipt is one the stand-in store issued, and reads it.
	public class CrossPlatformValidator {
		/// <summary>
		/// The keys and bundle id are ignored and no signature is checked; Unity IAP's validator
		/// checks the receipt against them.
		/// </summary>
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		public IPurchaseReceipt[] Validate(string unityIAPReceipt) {
			try {
				var fields = JsonSerializer.Deserialize<Dictionary<string, string>>(unityIAPReceipt);
				if (fields["Store"] == "StandIn") {
					return new IPurchaseReceipt[] { new StandInReceipt { productID = fields["ProductID"], transactionID = fields["TransactionID"] } };
				}
			} catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is ArgumentNullException) {
			}
			throw new IAPSecurityException("invalid receipt");
		}
	}
}
