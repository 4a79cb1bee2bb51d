using UnityEngine;
using System;

namespace OBTAVEL.IAP{
	/// <summary>
	/// Receives the product that a purchase concerns.
	/// </summary>
	public delegate void PurchaseCallback( ProductProperties prop );

	public interface IBillingProvider {
		/// <summary>
		/// Evented when purchase failed
		/// </summary>
		event Action 		OnPurchaseFailure;

		/// <summary>
		/// Purchase succeeded (id)
		/// </summary>
		event Action<string> OnPurchaseSucceded;

		/// <summary>
		/// Purchase cancelled - returns id.
		/// </summary>
		event Action<string> OnPurchaseCancelled;

		/// <summary>
		/// Initialization completed event
		/// </summary>
		event Action OnInitializationComplete;

		/// <summary>
		/// Message text plus a flag whose meaning is set by the implementation.
		/// </summary>
		event Action<string, bool> OnMessageLogged;

		/// <summary>
		/// Initialization state getter
		/// </summary>
		/// <returns></returns>
		bool IsInitialized();

		/// <summary>
		/// Billing subsystem initialization method
		/// </summary>
		/// <param name="public_key"></param>
		void Init( string public_key );

		/// <summary>
		/// Purchase method
		/// </summary>
		/// <param name="prod"></param>
		void Purchase( ProductProperties prod );

		/// <summary>
		/// Well, restore purchases
		/// </summary>
		void Restore();
	}
}
