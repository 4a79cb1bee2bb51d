// Stand-in of the ad network SDK: its glue subscribes to AdsInterop's requests at load and answers
// through AdsInterop's calls, as the SDK would. It serves no real ads; the banners' state is kept
// for a test to read.
using System.Collections;
using OBTAVEL.ADS;
using UnityEngine;

namespace Plugins
{
	public class AdNetworkStandIn : MonoBehaviour
	{
		public const string network_name = "StandInNetwork";
		/// <summary>Frames between an ad being shown and its close.</summary>
		public const int frames_shown = 3;

		/// <summary>State of the small banner or the native banner.</summary>
		public class Banner
		{
			public bool shown;
			public AdPosition position = AdPosition.Bottom_Centered;
			public AdSize size = AdSize.Standard_banner_320x50;

			internal void Refresh(AdPosition position, AdSize size)
			{
				if (position != AdPosition.Undefined) this.position = position;
				if (size != null) this.size = size;
			}
		}

		public static readonly Banner banner = new Banner(), native = new Banner();
		static bool ads_enabled;
		static AdNetworkStandIn runner;

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		static void Load()
		{
			var go = new GameObject("AdNetworkStandIn");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<AdNetworkStandIn>();

			AdsInterop.OnInitialiseAds += (enabled, children_tagged, for_families, non_personalized) => {
				ads_enabled = enabled;
				if (!enabled) return;
				AdsInterop.AdsReady();
				AdsInterop.BannerEvent(network_name, true);
				AdsInterop.InterstitialEvent(network_name, true);
				AdsInterop.RewardedEvent(network_name, true);
				AdsInterop.NativeEvent(network_name, true);
			};
			AdsInterop.OnDisableAds += () => { ads_enabled = false; banner.shown = native.shown = false; };
			AdsInterop.OnEnableAds += () => ads_enabled = true;
			AdsInterop.OnShowBannerAd += home => banner.shown = ads_enabled;
			AdsInterop.OnHideBannerAd += () => banner.shown = false;
			AdsInterop.OnRefreshBannerAd += banner.Refresh;
			AdsInterop.OnShowNativeAd += home => native.shown = ads_enabled;
			AdsInterop.OnHideNativeAd += () => native.shown = false;
			AdsInterop.OnRefreshNativeAd += native.Refresh;
			AdsInterop.OnShowInterstitialAd += ShowInterstitial;
			AdsInterop.OnShowRewarded += ShowRewarded;
		}

		static void ShowInterstitial(bool show_home_ads)
		{
			AdsInterop.InterstitialEvent(network_name, ads_enabled);
			if (!ads_enabled) { AdsInterop.InterstitialClosed(); return; }
			AdsInterop.InterstitialShown();
			runner.StartCoroutine(AfterFrames(AdsInterop.InterstitialClosed));
		}

		static void ShowRewarded(bool show_home_ads)
		{
			AdsInterop.RewardedEvent(network_name, ads_enabled);
			if (!ads_enabled) { AdsInterop.RewardedClosed(); return; }
			AdsInterop.RewardedShown();
			runner.StartCoroutine(AfterFrames(() => { AdsInterop.RewardedCompleted(); AdsInterop.RewardedClosed(); }));
		}

		static IEnumerator AfterFrames(System.Action action)
		{
			for (int i = 0; i < frames_shown; i++) yield return null;
			action();
		}
	}
}
