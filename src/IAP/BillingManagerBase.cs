/*
 * Static front end for in-app purchases: it looks products up in the settings' product list,
 * forwards purchases and restores to one IBillingProvider, and turns provider callbacks into saved
 * purchase flags and public events. Initialize must be called first; it subscribes to the provider
 * and defers the provider's Init to the next frame through NextFrameCall. Ownership is stored in
 * PlayerPrefs under a prefix plus the product name, so IsProductPurchased reads only local state
 * and never asks the store. Buying a product marked ads_related turns ads off through
 * ManagerGoogle, and cancelling the last such purchase turns them back on.
 */
using System;
using UnityEngine;

namespace OBTAVEL.IAP
{
	///<summary> Main class for purchase purposes. Used to make purchases and check existing ones for all stores.
	///And also gives informing about different purchase callbacks.
	///Use BillingManagerBase.Initialize method vs selected provider before making any purchases.  </summary>
	public class BillingManagerBase
	{
		/// <summary>
		/// Prefix for all PlayerPrefs keys written here; a product named "coins" is stored under
		/// "BillingManager:Product:coins".
		/// </summary>
		const string prefs_prefix = "BillingManager:";
		const string first_run_pref = prefs_prefix + "FirstRun";
		const string product_pref = prefs_prefix + "Product:";

		/// <summary>Called when purchase succeded. </summary>
		public static PurchaseCallback OnPurchaseSucceded;
		/// <summary> Called when purchase canceled. </summary>
		public static PurchaseCallback OnPurchaseCanceled;
		/// <summary> Called when purchase failed. </summary>
		public static Action OnPurchaseFailure;

		/// <summary>
		/// Set only by Initialize; while it is null, IsInitialized is false and purchases stop
		/// early unless the build is a debug build.
		/// </summary>
		private static IBillingProvider iap_provider;

		///<summary>Array of products and their skus. </summary>
		public static ProductProperties[] Products_SKU { get { return OBTAVELSettings.settings.products_SKU; } }
		[Obsolete("Check this parram in ProductProperties instead.", true)]
		public static string[] ads_related_products { get; }

		///<summary>Returns the product with the specific product name. </summary>
		public static ProductProperties GetPropertyByName(string product_name)
		{
			// Linear search by name; on no match it logs an error and returns
			// ProductProperties.empty, so callers detect failure by the product name
			// empty_product_name, not by null.
			foreach (ProductProperties property in Products_SKU)
			{
				if (property.product == product_name) { return property; }
			}
			DebugLog("Purchase " + product_name + " failed - no identifier found", true);
			return ProductProperties.empty;
		}

		[Obsolete("Renamed to GetPropertyBySku().")]
		public static ProductProperties GetProperty(string sku_alias)
		{
			return GetPropertyBySku(sku_alias);
		}

		///<summary>Returns the product with the specific sku. </summary>
		public static ProductProperties GetPropertyBySku(string sku_alias)
		{
			foreach (ProductProperties property in Products_SKU)
			{
				if (property.sku.Equals(sku_alias)) { return property; }
			}
			DebugLog("Purchase " + sku_alias + " failed - no identifier found", true);
			return ProductProperties.empty;
		}

		///<summary>Returns the type of the product with the specific sku. </summary>
		public static ProductType GetProductType(string sku_alias)
		{
			// An unknown sku falls back to the empty product and so reports NonConsumable.
			return GetPropertyBySku(sku_alias).type;
		}

		///<summary>Whether provider is initialized or not  </summary>
		public static bool IsInitialized
		{
			get { return iap_provider != null && iap_provider.IsInitialized(); }
		}

		///<summary>Sends provider to manager. Connects subscriptions and initialize provider with development key </summary>
		public static void Initialize(IBillingProvider provider)
		{
			DebugLog("Initializing");
			// A null provider is ignored and leaves any earlier provider in place; passing a
			// provider again subscribes its handlers a second time.
			if (provider != null)
			{
				iap_provider = provider;
				iap_provider.OnMessageLogged += DebugLog;
				iap_provider.OnPurchaseCancelled += PurchaseCancelled;
				iap_provider.OnPurchaseFailure += PurchaseFailed;
				iap_provider.OnPurchaseSucceded += PurchaseSucceded;
				iap_provider.OnInitializationComplete += OnInitializationComplete;
				NextFrameCall.Add(InitProviderKeyDelay);
			}
		}

		//Required for cases, when base billing class call from another singleton class Awake event
		private static void InitProviderKeyDelay()
		{
			iap_provider.Init(OBTAVELSettings.settings.public_key);
		}

		private static void OnInitializationComplete()
		{
			// Writes the first-run marker only on the editor or Android, and only once, since
			// later completions find the key already present.
			if (Application.isEditor || Application.platform == RuntimePlatform.Android)
			{
				//If editor or Android and this is FirstRun - mark the first run as done
				if (!PlayerPrefs.HasKey(first_run_pref))
				{
					PlayerPrefs.SetString(first_run_pref, "1");
				}
			}
		}

		///<summary> Tries to restore all purchases at current store (except consumables elements). </summary>
		public static void RestoreProducts()
		{
			if (iap_provider != null) { iap_provider.Restore(); }
		}

		///<summary>Try to purchase a product by name. </summary>
		public static void Purchase(string product)
		{
			DebugLog("Trying to purchase " + product);
			ProductProperties property = GetPropertyByName(product);

			// In any debug build the purchase is granted locally through PurchaseSucceded without
			// contacting the provider, even before initialization.
			if (IsAllowFreePurchase())
			{
				PurchaseSucceded(property.sku);
				DebugLog("Purchase Succeed free only for Developer Build.");
				return;
			}
			if (!IsInitialized)
			{
				DebugLog(product + " purchase failed because there are no purchasing providers.", true);
				return;
			}
			// An unknown name resolves to the empty product, which is never sent to the provider;
			// the log line below still runs.
			if (!string.IsNullOrEmpty(property.product) && property.product != ProductProperties.empty_product_name)
			{
				iap_provider.Purchase(property);
			}
			DebugLog("Purchase " + property.ToString());
		}
		///<summary>Checks whether a product by name is purchased or not. </summary>
		public static bool IsProductPurchased(string prod)
		{
			string pref = GetProductPref(prod);
			// A stored 1 means purchased; a missing key reads as 0, so a product never bought
			// counts as not purchased.
			bool result = PlayerPrefs.GetInt(pref, 0) == 1;
			DebugLog("IsProductPurchased: " + pref + " - " + result);
			return result;
		}
		///<summary>Checks whether a product by SKU is purchased or not. </summary>
		public static bool IsSKUPurchased(string sku)
		{
			return IsProductPurchased(GetPropertyBySku(sku).product);
		}

		private static bool IsAllowFreePurchase()
		{
			return Debug.isDebugBuild;
		}

		private static void SavePurchaseState(string prod, bool is_purchased)
		{
			DebugLog("SavePurchaseState: " + prod + " - " + is_purchased.ToString());
			PlayerPrefs.SetInt(GetProductPref(prod), is_purchased ? 1 : 0);
			NextFrameCall.SavePrefs();
		}

		private static string GetProductPref(string prod)
		{
			return product_pref + prod;
		}

		/// <summary>
		/// Returns false while any other ads-related product is still marked purchased, so ads come
		/// back only when none remain; with two ads-related products bought, cancelling one keeps
		/// ads disabled.
		/// </summary>
		private static bool ShouldCancelAdmob(string product)
		{
			foreach (ProductProperties property in Products_SKU)
			{
				if (property.ads_related && property.product != product)
				{
					if (IsProductPurchased(property.product)) { return false; }
				}
			}
			return true;
		}

		private static void PurchaseSucceded(string sku)
		{
			DebugLog("purchaseSuccededEvent: '" + sku + "'");
			ProductProperties current = GetPropertyBySku(sku);
			// Callbacks for skus not in the product list are dropped without saving state or
			// raising events.
			if (current.product == ProductProperties.empty_product_name) { return; }
			SavePurchaseState(current.product, true);
			if (current.ads_related)
			{
				ManagerGoogle.DisableAdmob();
			}
			if (OnPurchaseSucceded != null) { OnPurchaseSucceded(current); }
		}

		private static void PurchaseCancelled(string sku)
		{
			ProductProperties current = GetPropertyBySku(sku);
			if (current.product == ProductProperties.empty_product_name) { return; }
			string product = current.product;
			DebugLog("purchaseCanceledEvent: '" + product + "'");
			// Only a product currently marked purchased is revoked and reported; a cancellation
			// for one never bought raises no event.
			if (IsProductPurchased(product))
			{
				DebugLog("purchaseCancellation: '" + product + "' was purchased");
				SavePurchaseState(product, false);
				if (current.ads_related && ShouldCancelAdmob(product))
				{
					ManagerGoogle.EnableAdmob();
				}
				if (OnPurchaseCanceled != null) { OnPurchaseCanceled(current); }
			}
		}

		private static void PurchaseFailed()
		{
			if (OnPurchaseFailure != null) { OnPurchaseFailure(); }
		}

		private static void DebugLog(string s, bool error = false)
		{
			// Also serves as the provider's OnMessageLogged handler; errors are always logged,
			// other messages only when billing_manager_debug is set in settings.
			string msg = "BillingManager: " + s;
			if (error)
			{
				Debug.LogError(msg);
			}
			else
			{
				if (OBTAVELSettings.settings.billing_manager_debug) { Debug.Log(msg); }
			}
		}
	}
}
