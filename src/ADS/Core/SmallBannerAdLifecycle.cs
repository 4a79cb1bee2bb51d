using OBTAVEL.ADS;
using OBTAVEL.SceneManagement;
using UnityEngine;

namespace OBTAVEL.ADS.Core{
	/// <summary>
	/// Скрипт, регулирующий жизненный цикл показа малого баннера в соответствии с настройками для конкретных сцен.
	/// </summary>
	public class SmallBannerAdLifecycle : BaseBannerLifecycle {
		protected AdSize default_size   = AdSize.Standard_banner_320x50; 
		protected override AdSize GetSizeOnScene(string scene_name) {
			return default_size;
		}

		protected override bool IsVisibleOnScene( string scene_name ) {
			// Shown on every scene unless overridden or a subclass narrows it.
			return true;
		}

		public override void ShowBanner(AdPosition ad_pos, AdSize ad_size) {
			//Обязательно сначала обновить с помощью refresh, потом только выводить, иначе он по-любому покажет с прошлой позицией
			ManagerGoogle.RefreshSmallBanner( ad_pos, ad_size );
			// Undefined keeps the position just set by the refresh.
			ManagerGoogle.ShowSmallBanner( false, AdPosition.Undefined );
		}

		public override void OnScreenBeganToGetDark(){
			// Hidden as soon as the fade-out starts.
			ManagerGoogle.HideSmallBanner( true );
		}
	}
}
