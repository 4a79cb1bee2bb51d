/*
 * Kinds of in-app product, serializable so Unity can store them.
 */
using UnityEngine;
 
namespace OBTAVEL.IAP{
	[System.Serializable]
	public enum ProductType : int {
		Consumable, NonConsumable, Subscription
	};
}
