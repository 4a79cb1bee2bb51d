// Stand-in of the store behind IBillingProvider. It answers unpaid: only a test's own MarkPaid makes
// a sku paid, and Refund takes it back. No key, setting or start makes it pay.
using System;
using System.Collections.Generic;
using OBTAVEL.IAP;

namespace Plugins
{
	public class StoreStandIn : IBillingProvider
	{
		readonly HashSet<string> paid = new HashSet<string>();
		bool initialized;

		public event Action OnPurchaseFailure;
		public event Action<string> OnPurchaseSucceded;
		public event Action<string> OnPurchaseCancelled;
		public event Action OnInitializationComplete;
		public event Action<string, bool> OnMessageLogged;

		/// <summary>The key that Init was given.</summary>
		public string public_key { get; private set; }

		/// <summary>A test's own call: the sku is paid, for every purchase and restore, until Refund.</summary>
		public void MarkPaid(string sku) { paid.Add(sku); }

		/// <summary>A test's own call: the store refunds a paid sku.</summary>
		public void Refund(string sku)
		{
			if (paid.Remove(sku) && OnPurchaseCancelled != null) OnPurchaseCancelled(sku);
		}

		public bool IsInitialized() { return initialized; }

		public void Init(string public_key)
		{
			this.public_key = public_key;
			initialized = true;
			if (OnInitializationComplete != null) OnInitializationComplete();
		}

		public void Purchase(ProductProperties prod)
		{
			if (OnMessageLogged != null) OnMessageLogged("StoreStandIn: purchase " + prod.sku, false);
			if (!paid.Contains(prod.sku)) { if (OnPurchaseFailure != null) OnPurchaseFailure(); }
			else if (OnPurchaseSucceded != null) OnPurchaseSucceded(prod.sku);
		}

		/// <summary>Reports the paid skus, except those that the settings' products make Consumable.</summary>
		public void Restore()
		{
			foreach (string sku in paid)
				if (BillingManagerBase.GetProductType(sku) != ProductType.Consumable && OnPurchaseSucceded != null) OnPurchaseSucceded(sku);
		}
	}
}
