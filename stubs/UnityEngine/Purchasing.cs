// Stand-in for the Unity engine (UnityEngine.Purchasing, Unity IAP): billing that answers unpaid.
// Unity's own shape, in small:
//   var builder = ConfigurationBuilder.Instance();
//   builder.AddProduct("some.product.id", ProductType.Consumable);
//   UnityPurchasing.Initialize(listener, builder);   // calls listener.OnInitialized(controller, extensions) at once
//   controller.products.WithID(id)                   // the Product added under that id, or null
//   controller.InitiatePurchase(id) / InitiatePurchase(product)
// Every purchase fails at once: listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined),
// or ProductUnavailable for an id that was not added (a Product with that id, availableToPurchase false).
// Only a test may make it pay, by setting StandInStore.Pays = true (off by default): then
// listener.ProcessPurchase(new PurchaseEventArgs) is called with the product, its receipt and transactionID.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
		UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
	}

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public class ProductDefinition
	{
		public string id { get; }
		public ProductType type { get; }

		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public bool availableToPurchase { get; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		public bool hasReceipt => !string.IsNullOrEmpty(receipt);

		internal Product(ProductDefinition definition, bool availableToPurchase)
		{
			this.definition = definition;
			this.availableToPurchase = availableToPurchase;
		}
	}

	public class ProductCollection
	{
		readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

		internal void Add(Product product) { products[product.definition.id] = product; }

		public Product WithID(string id) => id != null && products.TryGetValue(id, out Product p) ? p : null;
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }

		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public interface IExtensionProvider { }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance() => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new StandInStore(listener);
			foreach (ProductDefinition definition in builder.products)
				store.products.Add(new Product(definition, true));
			listener.OnInitialized(store, store);
		}
	}

	/// <summary>The store behind UnityPurchasing: unpaid unless a test sets Pays.</summary>
	public sealed class StandInStore : IStoreController, IExtensionProvider
	{
		/// <summary>Set only by a test's own call: purchases then succeed.</summary>
		public static bool Pays;

		readonly IStoreListener listener;

		public ProductCollection products { get; } = new ProductCollection();

		internal StandInStore(IStoreListener listener) { this.listener = listener; }

		public void InitiatePurchase(string productId)
		{
			InitiatePurchase(products.WithID(productId) ?? new Product(new ProductDefinition(productId, ProductType.Consumable), false));
		}

		public void InitiatePurchase(Product product)
		{
			if (!product.availableToPurchase)
				listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
			else if (!Pays)
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			else
			{
				product.transactionID = Guid.NewGuid().ToString("N");
				product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}
		}
	}
}
