/*
 * Connects the game to an ad SDK layer through static events. AdsInterop turns show, hide, refresh
 * and enable requests from game code into events that an SDK handler subscribes to. It also turns
 * SDK callbacks about full-screen ads back into game-facing events, queuing them with
 * NextFrameCall so their flags and listeners update when that queue runs instead of inside the
 * caller. Per-network availability reports go from AdsInterop's *Event methods into
 * AdEventsListener, which stores the latest flag per network and format and re-broadcasts it
 * through OnAdEvent. AdSize is a width and height pair with value equality and conversion to
 * pixels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace OBTAVEL.ADS
{
	/// <summary>
	/// Keeps one readiness table per ad format, keyed by network name; the tables only start
	/// filling once StaticAwake has subscribed to AdsInterop.
	/// </summary>
	public static class AdEventsListener
	{
		/// <summary>Either of 4 ad events: Banner show request, Interstitial show request, Rewarded ad show request, or Native banner show request. </summary>
		/// <param name="net">Advertisment network involved in the event.</param>
		/// <param name="src">What type of advertisment ad is involved in this event.</param>
		/// <param name="available">Whether ad provider reporter that an request for ads succeeded or not.</param>
		public static Action<string, EventSource, bool> OnAdEvent;
		
		/// <summary>
		/// Latest availability flag reported by each network for banners; a network stays listed
		/// once it has reported, even if its later reports are false.
		/// </summary>
		static Dictionary<string, bool> banner_ready = new Dictionary<string, bool>();
		static Dictionary<string, bool> interstitial_ready = new Dictionary<string, bool>();
		static Dictionary<string, bool> native_ready = new Dictionary<string, bool>();
		static Dictionary<string, bool> rewarded_ready = new Dictionary<string, bool>();

		/// <summary>
		/// Must run before any AdsInterop *Event call for reports to be recorded; running it twice
		/// would subscribe every handler twice, so each report would be stored and broadcast twice.
		/// </summary>
		[AwakeStatic(false)]
		public static void StaticAwake()
		{
			AwakeStatic.Done(typeof(AdEventsListener));
			AdsInterop.OnBannerEvent += AdsInterop_OnBannerEvent;
			AdsInterop.OnInterstitialEvent += AdsInterop_OnInterstitialEvent;
			AdsInterop.OnNativeEvent += AdsInterop_OnNativeEvent;
			AdsInterop.OnRewardedEvent += AdsInterop_OnRewardedEvent;
		}

		private static void AdsInterop_OnRewardedEvent(string net, bool available)
		{
			AdEvent(net, EventSource.Rewarded, available);
		}

		private static void AdsInterop_OnNativeEvent(string net, bool available)
		{
			AdEvent(net, EventSource.Native, available);
		}

		private static void AdsInterop_OnInterstitialEvent(string net, bool available)
		{
			AdEvent(net, EventSource.Interstitial, available);
		}

		private static void AdsInterop_OnBannerEvent(string net, bool available)
		{
			AdEvent(net, EventSource.Banner, available);
		}

		/// <summary>
		/// Overwrites any earlier flag for the network, so each table holds only the most recent
		/// report; network "A" reporting true and then false leaves false.
		/// </summary>
		private static void AdEvent(string net, EventSource src, bool available)
		{
			var dict = GetAdReady(src);
			if (!dict.ContainsKey(net))
			{
				dict.Add(net, available);
			}
			else
			{
				dict[net] = available;
			}
			if (OnAdEvent != null)
				OnAdEvent(net, src, available);
		}
		
		/// <summary>
		/// True if at least one network's latest report for this format was true; false when no
		/// network has reported yet.
		/// </summary>
		public static bool GetSrcReady(EventSource src)
		{
			foreach (var item in GetAdReady(src))
			{
				if (item.Value)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the live table, so changes made by callers affect later readiness checks; a
		/// value outside the four formats gets a fresh empty table that is not stored, so writes to
		/// it are lost.
		/// </summary>
		public static Dictionary<string, bool> GetAdReady(EventSource src)
		{
			switch (src)
			{
				case EventSource.Banner: return banner_ready;
				case EventSource.Interstitial: return interstitial_ready;
				case EventSource.Native: return native_ready;
				case EventSource.Rewarded: return rewarded_ready;
			}
			return new Dictionary<string, bool>();
		}

		public enum EventSource
		{
			Banner,
			Interstitial,
			Rewarded,
			Native
		}
	}

	public class AdsInterop
	{
		/// <summary>
		/// ads_ready is set when the deferred AdsReady work runs and is never cleared here;
		/// interstitial_shown and rewarded_shown are true between the deferred Shown and Closed
		/// work.
		/// </summary>
		public static bool ads_ready, interstitial_shown, rewarded_shown;
		public static event Action OnAdsReady;
		public static event Action<bool, bool, bool, bool> OnInitialiseAds;
		public static event Action<bool> OnShowInterstitialAd, OnShowRewarded, OnShowBannerAd, OnShowNativeAd;
		public static event Action OnHideBannerAd, OnHideNativeAd;
		public static event Action<AdPosition, AdSize> OnRefreshBannerAd, OnRefreshNativeAd;
		public static event Action OnDisableAds, OnEnableAds;
		public static event Action OnInterstitialShown, OnInterstitialClosed;
		public static event Action OnRewardedShown, OnRewardedCompleted, OnRewardedClosed;
		public static event Action<string, bool> OnBannerEvent, OnInterstitialEvent, OnRewardedEvent, OnNativeEvent;

		/// <summary>
		/// Each request method forwards straight to its event and does nothing when no handler is
		/// subscribed.
		/// </summary>
		public static void InitialiseAds(bool ads_enabled, bool children_tagged, bool for_families, bool non_personalized)
		{
			if (OnInitialiseAds != null) OnInitialiseAds(ads_enabled, children_tagged, for_families, non_personalized);
		}

		public static void ShowBannerAd(bool show_home_ads = false)
		{
			if (OnShowBannerAd != null) OnShowBannerAd(show_home_ads);
		}

		public static void HideBannerAd()
		{
			if (OnHideBannerAd != null) OnHideBannerAd();
		}

		public static void RefreshBannerAd(AdPosition ad_pos, AdSize ad_size)
		{
			if (OnRefreshBannerAd != null) OnRefreshBannerAd(ad_pos, ad_size);
		}

		public static void ShowNativeAd(bool show_home_ads = false)
		{
			if (OnShowNativeAd != null) OnShowNativeAd(show_home_ads);
		}

		public static void HideNativeAd()
		{
			if (OnHideNativeAd != null) OnHideNativeAd();
		}

		public static void RefreshNativeAd(AdPosition ad_pos, AdSize ad_size)
		{
			if (OnRefreshNativeAd != null) OnRefreshNativeAd(ad_pos, ad_size);
		}

		/// <summary>
		/// The return value says whether a handler was subscribed to take the request, not whether
		/// an ad was actually shown.
		/// </summary>
		public static bool ShowInterstitialAd(bool show_home_ads = false)
		{
			if (OnShowInterstitialAd != null)
			{
				OnShowInterstitialAd(show_home_ads);
				return true;
			}
			return false;
		}

		public static bool ShowRewarded(bool show_home_ads = false)
		{
			if (OnShowRewarded != null)
			{
				OnShowRewarded(show_home_ads);
				return true;
			}
			return false;
		}

		public static void DisableAds()
		{
			if (OnDisableAds != null) OnDisableAds();
		}

		public static void EnableAds()
		{
			if (OnEnableAds != null) OnEnableAds();
		}

		/// <summary>
		/// The SDK callback methods below only queue their work with NextFrameCall; the flags and
		/// listeners change when that queue is processed.
		/// </summary>
		public static void AdsReady()
		{
			NextFrameCall.Add(AdsReadyMainThread);
		}

		static void AdsReadyMainThread()
		{
			ads_ready = true;
			if (OnAdsReady != null) OnAdsReady();
		}

		public static void InterstitialShown()
		{
			NextFrameCall.Add(InterstitialShownMainThread);
		}

		static void InterstitialShownMainThread()
		{
			// The flag is set before listeners run, so they already see interstitial_shown as
			// true.
			interstitial_shown = true;
			if (OnInterstitialShown != null) OnInterstitialShown();
			ExternalLinksManager.FullScreenAdVisible(true);
		}

		public static void InterstitialClosed()
		{
			NextFrameCall.Add(InterstitialClosedMainThread);
		}

		/// <summary>
		/// The reverse order of the shown path: listeners of OnInterstitialClosed still see
		/// interstitial_shown as true, and it is cleared only after ExternalLinksManager has been
		/// told.
		/// </summary>
		static void InterstitialClosedMainThread()
		{
			if (OnInterstitialClosed != null) OnInterstitialClosed();
			ExternalLinksManager.FullScreenAdVisible(false);
			interstitial_shown = false;
		}

		public static void RewardedShown()
		{
			NextFrameCall.Add(RewardedShownMainThread);
		}

		static void RewardedShownMainThread()
		{
			rewarded_shown = true;
			if (OnRewardedShown != null) OnRewardedShown();
			ExternalLinksManager.FullScreenAdVisible(true);
		}

		public static void RewardedCompleted()
		{
			NextFrameCall.Add(RewardedCompletedMainThread);
		}

		/// <summary>
		/// Completion only notifies; rewarded_shown and full-screen visibility change on close, not
		/// here.
		/// </summary>
		static void RewardedCompletedMainThread()
		{
			if (OnRewardedCompleted != null) OnRewardedCompleted();
		}

		public static void RewardedClosed()
		{
			NextFrameCall.Add(RewardedClosedMainThread);
		}

		static void RewardedClosedMainThread()
		{
			if (OnRewardedClosed != null) OnRewardedClosed();
			ExternalLinksManager.FullScreenAdVisible(false);
			rewarded_shown = false;
		}

		/// <summary>
		/// Availability reports are not deferred and reach AdEventsListener synchronously within
		/// this call.
		/// </summary>
		public static void BannerEvent(string net, bool available)
		{
			if (OnBannerEvent != null) OnBannerEvent(net, available);
		}

		public static void NativeEvent(string net, bool available)
		{
			if (OnNativeEvent != null) OnNativeEvent(net, available);
		}

		public static void RewardedEvent(string net, bool available)
		{
			if (OnRewardedEvent != null) OnRewardedEvent(net, available);
		}

		public static void InterstitialEvent(string net, bool available)
		{
			if (OnInterstitialEvent != null) OnInterstitialEvent(net, available);
		}
	}

	/// <summary>
	/// Immutable width and height pair; the static presets below cover common banner sizes.
	/// </summary>
	public class AdSize
	{
		public readonly int w, h;

		public AdSize(int w, int h)
		{
			this.w = w;
			this.h = h;
		}

		public static bool operator ==(AdSize s1, AdSize s2)
		{
			// The reference check handles both sides being null first, so afterwards a single null
			// side is unequal and no field of a null size is read.
			if (object.ReferenceEquals(s1, s2))
			{
				return true;
			}
			if (((object)s1 == null) || ((object)s2 == null))
			{
				return false;
			}
			return s1.w == s2.w && s1.h == s2.h;
		}

		public static bool operator !=(AdSize s1, AdSize s2)
		{
			return !(s1 == s2);
		}

		/// <summary>
		/// Scales width and height by Screen.dpi / 160; at 320 dpi a 320x50 size becomes 640x100,
		/// and a dpi of 0 yields a zero vector.
		/// </summary>
		public Vector2 ConvertToPixels()
		{
			Vector2 size = new Vector2(w, h);
			var density = Screen.dpi / 160;
			size *= density;
			return size;
		}

		/// <summary>
		/// Null-tolerant form of ConvertToPixels that returns a zero vector for a null size.
		/// </summary>
		public static Vector2 ConvertToPixels(AdSize size)
		{
			if (size == null)
				return Vector2.zero;
			return size.ConvertToPixels();
		}

		public Vector2 ToVector2()
		{
			return new Vector2(w, h);
		}

		/// <summary>
		/// Unlike ConvertToPixels this ignores screen density, and casting a null size throws.
		/// </summary>
		public static explicit operator Vector2(AdSize size)
		{
			return new Vector2(size.w, size.h);
		}

		public override string ToString()
		{
			return "(" + this.w + " : " + this.h + ")";
		}

		/// <summary>
		/// Matches == by comparing only w and h; GetHashCode mixes the same two fields, so equal
		/// sizes hash alike.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is AdSize))
			{
				return false;
			}
			AdSize other = (AdSize)obj;
			return w == other.w && h == other.h;
		}

		public override int GetHashCode()
		{
			var hashCode = -1930607363;
			hashCode = hashCode * -1521134295 + w.GetHashCode();
			hashCode = hashCode * -1521134295 + h.GetHashCode();
			return hashCode;
		}

		public static readonly AdSize Smart_banner = new AdSize(1, 1);

		public static readonly AdSize Standard_banner_320x50 = new AdSize(320, 50);

		public static readonly AdSize Large_banner_320x100 = new AdSize(320, 100);

		public static readonly AdSize IAB_medium_rectangle_300x250 = new AdSize(300, 250);

		public static readonly AdSize IAB_fullsize_banner_468x60 = new AdSize(468, 60);

		public static readonly AdSize IAB_leaderboard_728x90 = new AdSize(728, 90);

		public static readonly AdSize IAB_SkyScraper_160x600 = new AdSize(160, 600);

		public static readonly AdSize Native_banner_minimal_320x80 = new AdSize(320, 80);

	}
}
