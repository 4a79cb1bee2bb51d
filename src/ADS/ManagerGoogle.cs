using System;
using OBTAVEL.ADS;

namespace OBTAVEL {
	/// <summary>
	/// The framework's own ad calls, over AdsInterop. While ads are disabled nothing is shown.
	/// The first flag of each Show is AdsInterop's show_home_ads.
	/// </summary>
	public static class ManagerGoogle {
		static bool ads_disabled;
		static AdSize small_banner_size = AdSize.Standard_banner_320x50;

		public static event Action OnInterstitialClosed {
			add { AdsInterop.OnInterstitialClosed += value; }
			remove { AdsInterop.OnInterstitialClosed -= value; }
		}

		public static event Action OnRewardedClosed {
			add { AdsInterop.OnRewardedClosed += value; }
			remove { AdsInterop.OnRewardedClosed -= value; }
		}

		/// <summary>
		/// Returns whether the interstitial was shown: only while ads are enabled and a network has
		/// reported one ready. One that is not shown still raises
		/// OnInterstitialClosed on the next frame when closed_if_not_shown is set, so those who
		/// wait for the close go on.
		/// </summary>
		public static bool ShowInterstitial(bool show_home_ads = false, bool closed_if_not_shown = true) {
			bool shown = !ads_disabled && AdEventsListener.GetSrcReady(AdEventsListener.EventSource.Interstitial)
				&& AdsInterop.ShowInterstitialAd(show_home_ads);
			if (!shown && closed_if_not_shown) AdsInterop.InterstitialClosed();
			return shown;
		}

		public static void RefreshSmallBanner(AdPosition ad_pos, AdSize ad_size) {
			small_banner_size = ad_size;
			AdsInterop.RefreshBannerAd(ad_pos, ad_size);
		}

		/// <summary> AdPosition.Undefined keeps the banner's last position. </summary>
		public static void ShowSmallBanner(bool show_home_ads, AdPosition ad_pos) {
			if (ads_disabled) return;
			if (ad_pos != AdPosition.Undefined) RefreshSmallBanner(ad_pos, small_banner_size);
			AdsInterop.ShowBannerAd(show_home_ads);
		}

		/// <summary> AdsInterop hides every banner, so the flag changes nothing. </summary>
		public static void HideSmallBanner(bool hide_home_ads) {
			AdsInterop.HideBannerAd();
		}

		public static void RefreshNativeBanner(AdPosition ad_pos, AdSize ad_size) {
			AdsInterop.RefreshNativeAd(ad_pos, ad_size);
		}

		public static void ShowNativeBanner(bool show_home_ads) {
			if (!ads_disabled) AdsInterop.ShowNativeAd(show_home_ads);
		}

		/// <summary> AdsInterop hides every native banner, so the flag changes nothing. </summary>
		public static void HideNativeBanner(bool hide_home_ads) {
			AdsInterop.HideNativeAd();
		}

		public static void DisableAdmob() {
			ads_disabled = true;
			AdsInterop.DisableAds();
		}

		public static void EnableAdmob() {
			ads_disabled = false;
			AdsInterop.EnableAds();
		}
	}
}
