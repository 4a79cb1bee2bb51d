using UnityEngine;
using System;
using OBTAVEL.ADS.Core;

namespace OBTAVEL.ADS {
	
	/// <summary>
	/// Этот класс представляет собой имитатор баннера для мобильной Юнити
	/// </summary>
	public abstract class BannerEmulator : MonoBehaviour {

		protected abstract BaseBannerLifecycle GetBannerLifecycle();

		/// <summary>
		/// Always returns null, whatever type is passed.
		/// </summary>
		protected static BannerEmulator CreateObj( Type childrenEmulator ){
			return null;
		}
	}
}
