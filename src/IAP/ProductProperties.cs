/*
 * Describes one purchasable product as configured in settings: a local product name, the store
 * sku, its type and whether owning it affects ads. The value returned by empty is what failed
 * lookups hand back, recognisable by its product name.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace OBTAVEL.IAP
{
	/// <summary> Purchase definition for SKU products. </summary>
	[Serializable]
	public struct ProductProperties
	{
		public const string empty_product_name = "Empty";
		public const string admob_product_name = "SKU_ADMOB";
		[FormerlySerializedAs("product")]
		[SerializeField]
		int productObsolete;
		///<summary> Storage name for product. Used as optional name for billing manager to make purchase with product name, but not sku.</summary>
		public string product;
		///<summary> Store identifier for product.</summary>
		public string sku;
		///<summary> Type of puchasable product.</summary>
		public ProductType type;
		///<summary> Product related to Advertisement gameplay.</summary>
		public bool ads_related;

		public ProductProperties(string name, string sku, ProductType type, bool ads_related)
		{
			this.product = name;
			this.sku = sku;
			this.type = type;
			productObsolete = -10;
			this.ads_related = ads_related;
		}

		/// <summary>
		/// Builds a new struct on each access, with an empty sku, type NonConsumable and
		/// ads_related false.
		/// </summary>
		public static ProductProperties empty { get { return new ProductProperties(empty_product_name, string.Empty, ProductType.NonConsumable, false); } }

		public override string ToString()
		{
			return product + " - " + sku + " [" + type + "]";
		}
	}
}
