/*
 * Defines string keys for ad provider parameters and an ordered table of them, so a key can be
 * turned into its position and back. The int indexer reads the table by position, the string
 * indexer searches it for a key, and the implicit conversion exposes the whole table as a string
 * array. FromObsoleteOrder turns a position in a separate, differently ordered key list into a key
 * name, which the string indexer can then locate in the main table.
 */
using System;
using OBTAVEL.ADS.Core;

namespace OBTAVEL.ADS{
	public class ProviderParams{

		public const string HOME_ADS_VALUE	= "HOME";
		public const string DEMO_ADS_VALUE 	= "DEMO";

		#region параметры AdsProviderParams
		public const string NEATPLUG_BANNER_ID 						= "NEATPLUG_BANNER_ID";
		public const string NEATPLUG_INTERSTITIAL_ID 				= "NEATPLUG_INTERSTITIAL_ID";
		public const string HOMEADS_BANNER_ID 						= "HOMEADS_BANNER_ID";
		public const string HOMEADS_INTERSTITIAL_ID 				= "HOMEADS_INTERSTITIAL_ID";
		public const string HOMEADS_VUNGLE_PLACEMENT_ID_INTERSTITIAL= "HOMEADS_VUNGLE_PLACEMENT_ID_INTERSTITIAL";

		public const string GOOGLEADS_BANNER_ID 					= "GOOGLEADS_BANNER_ID";
		public const string GOOGLEADS_INTERSTITIAL_ID 				= "GOOGLEADS_INTERSTITIAL_ID";
		public const string GOOGLEADS_NATIVE_ID 					= "GOOGLEADS_NATIVE_ID";
		public const string GOOGLEADS_REWARDED_ID					= "GOOGLEADS_REWARDED_ID";
		public const string GOOGLEADS_VUNGLE_PLACEMENT_ID_INTERSTITIAL	= "GOOGLEADS_VUNGLE_PLACEMENT_ID_INTERSTITIAL";
		public const string GOOGLEADS_VUNGLE_PLACEMENT_ID_REWARDED		= "GOOGLEADS_VUNGLE_PLACEMENT_ID_REWARDED";

		public const string MIDGAD_BANNER_ID						= "MIDGAD_BANNER_ID";
		public const string MIDGAD_INTERSTITIAL_ID					= "MIDGAD_INTERSTITIAL_ID";
		public const string MIDGAD_VUNGLE_PLACEMENT_ID_INTERSTITIAL	= "MIDGAD_VUNGLE_PLACEMENT_ID_INTERSTITIAL";

		public const string HIGHGAD_BANNER_ID						= "HIGHGAD_BANNER_ID";
		public const string HIGHGAD_INTERSTITIAL_ID					= "HIGHGAD_INTERSTITIAL_ID";
		public const string HIGHGAD_VUNGLE_PLACEMENT_ID_INTERSTITIAL = "HIGHGAD_VUNGLE_PLACEMENT_ID_INTERSTITIAL";

		public const string APPODEAL_APPKEY						= "APPODEAL_APPKEY";

		public const string MOBFOX_BANNER_ID						= "MOBFOX_BANNER_ID";
		public const string MOBFOX_INTERSTITIAL_ID					= "MOBFOX_INTERSTITIAL_ID";

		public const string KIDOZ_PUB_ID							= "KIDOZ_PUB_ID";
		public const string KIDOZ_SECURITY_TOKEN					= "KIDOZ_SECURITY_TOKEN";

		/// <summary>
		/// Order fixes each key's index; empty strings sit between provider groups as separators
		/// and are real entries, so index 2 returns an empty string.
		/// </summary>
		readonly string[] all_params = new string[]{
			NEATPLUG_BANNER_ID,																														//0
			NEATPLUG_INTERSTITIAL_ID,																												//1
			"",																																		//2
			GOOGLEADS_BANNER_ID, GOOGLEADS_INTERSTITIAL_ID, GOOGLEADS_NATIVE_ID, GOOGLEADS_REWARDED_ID, GOOGLEADS_VUNGLE_PLACEMENT_ID_INTERSTITIAL, GOOGLEADS_VUNGLE_PLACEMENT_ID_REWARDED,		//3, 4, 5, 6, 7, 8
			"",																																		//9
			HIGHGAD_BANNER_ID,	HIGHGAD_INTERSTITIAL_ID, HIGHGAD_VUNGLE_PLACEMENT_ID_INTERSTITIAL,														//10, 11, 12
			"",																																		//13
			MIDGAD_BANNER_ID, MIDGAD_INTERSTITIAL_ID, MIDGAD_VUNGLE_PLACEMENT_ID_INTERSTITIAL,														//14, 15, 16
			"",																																		//17
			HOMEADS_BANNER_ID, HOMEADS_INTERSTITIAL_ID, HOMEADS_VUNGLE_PLACEMENT_ID_INTERSTITIAL, 																		//18, 19, 20
			"",																																		//21
			APPODEAL_APPKEY, 																														//22
			"",																																		//23
			MOBFOX_BANNER_ID, MOBFOX_INTERSTITIAL_ID,																								//24, 25
			"", 																																	//26
			KIDOZ_PUB_ID, KIDOZ_SECURITY_TOKEN																										//27, 28
		};

		public string this[int index]{
			get{
				// An index at or past the end returns the "####" marker instead of throwing.
				if ( all_params.Length > index ){
					return all_params[ index ];
				}
				return "####";
			}
		}

		public int this[string param_name]{
			get{
				// Linear search returning the first match: an empty name yields 2, the first
				// separator, GOOGLEADS_NATIVE_ID yields 5, and an unknown or null name yields -1.
				for( int i = 0; i < all_params.Length; ++i ){
					if ( all_params[i].Equals(param_name) ){
						return i;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// Hands out the internal array itself, so element writes by the caller change this
		/// instance's table.
		/// </summary>
		public static implicit operator string[](ProviderParams p){
			return p.all_params;
		}

		public static string FromObsoleteOrder(int obsolete_index){
			// Two entries are literals absent from all_params, so the string indexer returns -1
			// for them. Example: 6 gives GOOGLEADS_BANNER_ID, which sits at 3 in all_params.
			// Indexes outside 0 to 17 throw from the array access.
			string[] old_order = new string[]{
				HOMEADS_BANNER_ID, 
				HOMEADS_INTERSTITIAL_ID, 
				"HOMEADS_NATIVE_ID",
				"HOMEADS_REWARDED_ID", 
				NEATPLUG_BANNER_ID, 
				NEATPLUG_INTERSTITIAL_ID, 
				GOOGLEADS_BANNER_ID, 
				GOOGLEADS_INTERSTITIAL_ID, 
				GOOGLEADS_NATIVE_ID, 
				GOOGLEADS_REWARDED_ID, 
				MOBFOX_BANNER_ID, 
				MOBFOX_INTERSTITIAL_ID, 
				KIDOZ_PUB_ID, 
				KIDOZ_SECURITY_TOKEN, 
				MIDGAD_BANNER_ID, 
				MIDGAD_INTERSTITIAL_ID, 
				HIGHGAD_BANNER_ID, 
				HIGHGAD_INTERSTITIAL_ID}; 
			return old_order[obsolete_index];
		}

		#endregion
	}
}
