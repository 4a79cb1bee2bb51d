/*
 * Decides per scene whether, where and at what size a banner shows, and allows a one-shot external
 * override. When the screen becomes fully visible, RefreshBanner resolves visibility, position and
 * size. Each value uses the override if set and otherwise the scene hooks of the subclass. It then
 * calls ShowBanner or OnScreenBeganToGetDark and clears the overrides afterwards, so
 * OverrideSettings must be called before the refresh it is meant to affect.
 */
using OBTAVEL.SceneManagement;
using UnityEngine;

namespace OBTAVEL.ADS.Core {
	public abstract class BaseBannerLifecycle : IFadeCallbackReceiver {

		#region Настройки показа баннера
		// Тернарный -1 - не показывать: 0 - не переопределено: +1 - показывать	
		protected int override_visible 	= 0;	
		protected AdPosition override_pos		= AdPosition.Undefined;
		protected AdPosition default_pos	= AdPosition.Bottom_Centered;
		protected AdSize override_size	= null;
		#endregion
		#region Возможность переопределить поведение баннера внешне
		public void OverrideSettings( bool? visible = null, AdPosition pos = AdPosition.Undefined, AdSize size = null ){
			// Maps the nullable flag to the tri-state: null gives 0, true gives 1, false gives -1.
			override_visible 	= visible == null ? 0 : ((bool)visible ? 1 : -1);
			override_pos		= pos;
			override_size 		= size;
		}
		#endregion

		public void OnScreenBecameFullyVisible() {
			RefreshBanner();
		}

		public abstract void OnScreenBeganToGetDark();

		public abstract void ShowBanner(AdPosition ad_pos, AdSize ad_size);

		protected abstract bool IsVisibleOnScene( string scene_name );

		protected virtual AdPosition GetPositionOnScene( string scene_name ){
			return default_pos;
		}

		protected abstract AdSize GetSizeOnScene( string scene_name );

		public bool IsVisible( string scene_name ){
			if ( override_visible == 0 ){
				return IsVisibleOnScene( scene_name );
			}else{
				return override_visible > 0;
			}
		} 

		public AdPosition GetPosition( string scene_name ){
			if ( override_pos != AdPosition.Undefined ){
				return override_pos;
			}else{
				return GetPositionOnScene( scene_name );
			}
		}

		public AdSize GetSize( string scene_name ){
			if ( override_size != null ){
				return override_size;
			}else{
				return GetSizeOnScene( scene_name );
			}
		}

		protected bool RefreshBanner(){
			bool show_banner = false;
			// On other platforms nothing is shown or hidden and false is returned.
			if ( Application.isEditor || Application.isMobilePlatform ){
				
				string scene_name = SceneLoaderBase.GetCurrentSceneName();
				show_banner  = IsVisible( scene_name );
				
				if ( show_banner ){
					AdPosition pos 			= GetPosition( scene_name );
					AdSize 	   size 		= GetSize( scene_name );

					ShowBanner( pos, size );
				}else{
					OnScreenBeganToGetDark();
				}
			}
			// Resets visibility, position and size overrides after every refresh, on any platform,
			// so an override lasts for one refresh only.
			this.OverrideSettings(null, AdPosition.Undefined);
			return show_banner;
		}
	}
}
