using UnityEngine;
using OBTAVEL.ADS.Core;

namespace OBTAVEL.ADS.Core{
	/// <summary>
	/// Скрипт, регулирующий жизненный цикл показа нативного баннера в соответствии с настройками для конкретных сцен.
	/// </summary>
	public class NativeBannerAdLifecycle : BaseBannerLifecycle {
		protected AdSize default_size   = AdSize.Native_banner_minimal_320x80; 

		/// <summary>
		/// Hidden on every scene by default; shown only through an OverrideSettings visible=true or
		/// a subclass.
		/// </summary>
		protected override bool IsVisibleOnScene( string scene_name ){
			return false;
		}

		protected override AdSize GetSizeOnScene( string scene_name ){
			return default_size;
		}

		public override void ShowBanner( AdPosition ad_pos, AdSize ad_size ){
			// Refresh applies the new position and size before the banner is shown.
			ManagerGoogle.RefreshNativeBanner( ad_pos, ad_size );
			ManagerGoogle.ShowNativeBanner( false );
		}

		public override void OnScreenBeganToGetDark() {
			ManagerGoogle.HideNativeBanner( true );
		}
	}
}
