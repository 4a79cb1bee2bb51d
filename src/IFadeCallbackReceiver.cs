/*
 * Fade start and end callbacks; BaseBannerLifecycle implements them for banners.
 */
namespace OBTAVEL{
	public interface IFadeCallbackReceiver {
		void OnScreenBeganToGetDark ();
		void OnScreenBecameFullyVisible ();
	}
}
