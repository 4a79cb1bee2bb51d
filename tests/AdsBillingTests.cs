/*
 * Drives the ad and billing layer end to end: each test calls the static APIs (AdsInterop,
 * SceneLoaderBase, BillingManagerBase, ManagerGoogle) and checks the effects on AdNetworkStandIn,
 * StoreStandIn and the counters it subscribes. Time moves only through Player.Frame and
 * World.RunUntil. Asserts placed before and after a frame therefore show which answers arrive
 * during a call and which arrive on the next frame. Shared static state is restored at the end or
 * in finally, so later tests start from the defaults. This covers settings, offers, fade
 * receivers, the AdMob switch and the ads switch.
 */
using System;
using System.Collections.Generic;
using OBTAVEL;
using OBTAVEL.ADS;
using OBTAVEL.ADS.Core;
using OBTAVEL.IAP;
using OBTAVEL.SceneManagement;
using Plugins;
using UnityEngine;
using Xunit;
using EventSource = OBTAVEL.ADS.AdEventsListener.EventSource;

namespace Tests
{
	public class AdsBillingTests : WorldTest
	{
		/// <summary>
		/// xUnit builds this class anew for each test, so every test starts with ads initialised
		/// and one frame already run, by which time the network has answered.
		/// </summary>
		public AdsBillingTests()
		{
			AdsInterop.InitialiseAds(true, false, false, false);
			Player.Frame();
		}

		[Fact]
		public void AdsInteropReachesTheNetworkAndRaisesItsAnswersOnTheNextFrame()
		{
			int ready = 0, shown = 0, closed = 0, rewarded_shown = 0, completed = 0, rewarded_closed = 0;
			AdsInterop.OnAdsReady += () => ready++;
			AdsInterop.OnInterstitialShown += () => shown++;
			AdsInterop.OnInterstitialClosed += () => closed++;
			AdsInterop.OnRewardedShown += () => rewarded_shown++;
			AdsInterop.OnRewardedCompleted += () => completed++;
			AdsInterop.OnRewardedClosed += () => rewarded_closed++;
			// InitialiseAds runs again after the handlers are attached. The counts around the next
			// frame show that OnAdsReady is raised on that frame, not inside the call.
			AdsInterop.InitialiseAds(true, false, false, false);
			Assert.Equal(0, ready);
			Player.Frame();
			Assert.Equal(1, ready);
			// After ready, the native source reports readiness per network name and the banner
			// source reports it as a whole.
			Assert.True(AdEventsListener.GetAdReady(EventSource.Native)[AdNetworkStandIn.network_name]);
			Assert.True(AdEventsListener.GetSrcReady(EventSource.Banner));

			Assert.True(AdsInterop.ShowInterstitialAd());
			Player.Frame();
			Assert.True(AdsInterop.interstitial_shown);
			World.RunUntil(() => closed == 1);
			Assert.Equal(1, shown);
			Assert.False(AdsInterop.interstitial_shown);
			AdsInterop.ShowRewarded();
			World.RunUntil(() => rewarded_closed == 1);
			Assert.Equal(1, rewarded_shown);
			Assert.Equal(1, completed);

			AdsInterop.RefreshBannerAd(AdPosition.Top_Left, AdSize.Large_banner_320x100);
			AdsInterop.ShowBannerAd();
			AdsInterop.RefreshNativeAd(AdPosition.Middle_Left, AdSize.Native_banner_minimal_320x80);
			AdsInterop.ShowNativeAd();
			Assert.True(AdNetworkStandIn.banner.shown && AdNetworkStandIn.native.shown);
			Assert.Equal(AdPosition.Top_Left, AdNetworkStandIn.banner.position);
			Assert.Equal(AdSize.Large_banner_320x100, AdNetworkStandIn.banner.size);
			Assert.Equal(AdPosition.Middle_Left, AdNetworkStandIn.native.position);
			AdsInterop.HideBannerAd();
			AdsInterop.HideNativeAd();
			Assert.False(AdNetworkStandIn.banner.shown || AdNetworkStandIn.native.shown);

			// With ads disabled, the interstitial is refused but still counts as closed on the
			// next frame, so closed goes to 2 while shown stays 1. The banner also stays hidden.
			AdsInterop.DisableAds();
			AdsInterop.ShowInterstitialAd();
			AdsInterop.ShowBannerAd();
			Player.Frame();
			Assert.Equal(2, closed);
			Assert.Equal(1, shown);
			Assert.False(AdEventsListener.GetSrcReady(EventSource.Interstitial));
			Assert.False(AdNetworkStandIn.banner.shown);
			// The ads switch is static, so it is turned back on for the other tests.
			AdsInterop.EnableAds();
		}

		/// <summary>
		/// Records the last visibility the manager gave it. IsStatic changes how the manager treats
		/// the link.
		/// </summary>
		class Link : IExternalLinkView
		{
			public bool IsStatic { get; set; }
			public bool shown;
			public void Show(bool param) { shown = param; }
		}

		[Fact]
		public void ExternalLinksHideWhileAFullScreenAdIsUp()
		{
			var plain = new Link();
			var fixed_link = new Link { IsStatic = true };
			// Adding shows a plain link at once and leaves a static one hidden.
			ExternalLinksManager.AddLink(plain);
			ExternalLinksManager.AddLink(fixed_link);
			Assert.True(plain.shown);
			Assert.False(fixed_link.shown);
			// Both links are hidden while the rewarded ad is up. After it closes, the plain link
			// shows again. The static link is expected to show once the plain one is deleted.
			AdsInterop.ShowRewarded();
			Player.Frame();
			Assert.False(plain.shown || fixed_link.shown);
			World.RunUntil(() => !AdsInterop.rewarded_shown);
			Assert.True(plain.shown);
			ExternalLinksManager.DeleteLink(plain);
			Assert.True(fixed_link.shown);
			ExternalLinksManager.DeleteLink(fixed_link);
		}

		[Fact]
		public void BannerLifecyclesFollowTheFades()
		{
			World.SwitchTo("Menu");
			var small = new SmallBannerAdLifecycle();
			var native = new NativeBannerAdLifecycle();
			ServiceFade.AddReceiver(small);
			ServiceFade.AddReceiver(native);
			var shown_while_dark = new List<bool>();
			// Records whether the banner is up at each moment a transition darkens the screen. All
			// four tweened switches below are expected to find it hidden.
			Action on_obscured = () => shown_while_dark.Add(AdNetworkStandIn.banner.shown);
			SceneLoaderBase.OnScreenObscured += on_obscured;
			try
			{
				// Defaults after the switch: a standard 320x50 banner at the bottom centre and no
				// native ad.
				World.SwitchTo("Game", TransitionMethod.Tween);
				Assert.True(AdNetworkStandIn.banner.shown);
				Assert.Equal(AdPosition.Bottom_Centered, AdNetworkStandIn.banner.position);
				Assert.Equal(AdSize.Standard_banner_320x50, AdNetworkStandIn.banner.size);
				Assert.False(AdNetworkStandIn.native.shown);

				// Overrides made here take effect on the next transition, as the asserts after the
				// switch to Menu show.
				small.OverrideSettings(null, AdPosition.Top_Right, AdSize.Large_banner_320x100);
				native.OverrideSettings(true, AdPosition.Middle_Centered);
				World.SwitchTo("Menu", TransitionMethod.Tween);
				Assert.Equal(AdPosition.Top_Right, AdNetworkStandIn.banner.position);
				Assert.Equal(AdSize.Large_banner_320x100, AdNetworkStandIn.banner.size);
				Assert.True(AdNetworkStandIn.native.shown);
				Assert.Equal(AdPosition.Middle_Centered, AdNetworkStandIn.native.position);

				// This hides the small banner for one switch. The switch back to Menu then shows
				// the defaults again and has dropped the native override too, so each override is
				// expected to last for one transition.
				small.OverrideSettings(false);
				World.SwitchTo("Game", TransitionMethod.Tween);
				Assert.False(AdNetworkStandIn.banner.shown || AdNetworkStandIn.native.shown);
				World.SwitchTo("Menu", TransitionMethod.Tween);
				Assert.Equal(AdPosition.Bottom_Centered, AdNetworkStandIn.banner.position);
				Assert.True(AdNetworkStandIn.banner.shown);
				Assert.Equal(new[] { false, false, false, false }, shown_while_dark);
			}
			finally
			{
				// Receivers and the event handler are static, so they are detached even when an
				// assert fails.
				SceneLoaderBase.OnScreenObscured -= on_obscured;
				ServiceFade.RemoveReceiver(small);
				ServiceFade.RemoveReceiver(native);
			}
		}

		/// <summary>
		/// ScenesList gives the scenes in which the offer stays silent, and the dialog hook only
		/// counts calls.
		/// </summary>
		class Offer : InterstitialAdsBaseOffer
		{
			public HashSet<string> skipped_scenes;
			public int dialogs;
			public override HashSet<string> ScenesList() { return skipped_scenes; }
			protected override void OnShowDialog(string current_scene, string target_scene) { dialogs++; }
		}

		[Fact]
		public void InterstitialOfferShowsAnAdBeforeTheSceneLoads()
		{
			World.SwitchTo("Menu");
			var offer = new Offer();
			SceneLoaderBase.AddOffer(offer);
			try
			{
				// The ad comes before the load. One frame after the ad is up the scene is still
				// Menu, and Game becomes current only when loading ends, after one dialog.
				SceneLoaderBase.SwitchToScene("Game", TransitionMethod.None);
				World.RunUntil(() => AdsInterop.interstitial_shown);
				Player.Frame();
				Assert.Equal("Menu", SceneLoaderBase.GetCurrentSceneName());
				World.RunUntil(() => !SceneLoaderBase.IsLoadingLevel());
				Assert.Equal("Game", SceneLoaderBase.GetCurrentSceneName());
				Assert.Equal(1, offer.dialogs);

				// With Game in the list, leaving Game raises no dialog.
				offer.skipped_scenes = new HashSet<string> { "Game" };
				World.SwitchTo("Menu");
				Assert.Equal(1, offer.dialogs);

				offer.skipped_scenes = null;
				// Marking the network's interstitial unavailable also silences the offer: the
				// switch to Game brings no dialog and no ad.
				AdsInterop.InterstitialEvent(AdNetworkStandIn.network_name, false);
				World.SwitchTo("Game");
				Assert.Equal(1, offer.dialogs);
				Assert.False(AdsInterop.interstitial_shown);
			}
			finally
			{
				SceneLoaderBase.RemoveOffer(offer);
				AdsInterop.InterstitialEvent(AdNetworkStandIn.network_name, true);
			}
		}

		[Fact]
		public void SimulateTransitionWaitsForTheAdUnlessAdsAreDisabled()
		{
			bool ran = false;
			// The payload waits behind the interstitial: it has not run while the ad is up, and it
			// has run once loading ends.
			SceneLoaderBase.SimulateTransition(() => ran = true);
			World.RunUntil(() => AdsInterop.interstitial_shown);
			Assert.False(ran);
			World.RunUntil(() => !SceneLoaderBase.IsLoadingLevel());
			Assert.True(ran);

			// With AdMob turned off, the payload runs and no interstitial appears. The finally
			// turns AdMob back on for other tests.
			ManagerGoogle.DisableAdmob();
			try
			{
				ran = false;
				SceneLoaderBase.SimulateTransition(() => ran = true);
				World.RunUntil(() => !SceneLoaderBase.IsLoadingLevel() && ran);
				Assert.False(AdsInterop.interstitial_shown);
			}
			finally
			{
				ManagerGoogle.EnableAdmob();
			}
		}

		[Fact]
		public void BillingGoesThroughTheStore()
		{
			var settings = OBTAVELSettings.settings;
			settings.public_key = "public key";
			settings.products_SKU = new[] {
				new ProductProperties("NoAds", "sku.noads", ProductType.NonConsumable, true),
				new ProductProperties("Vip", "sku.vip", ProductType.NonConsumable, true),
				new ProductProperties("Gems", "sku.gems", ProductType.Consumable, false)
			};
			// Purchasing before Initialize only logs that there are no providers.
			Assert.Contains("there are no purchasing providers", World.Logs(() => BillingManagerBase.Purchase("NoAds")));

			var store = new StoreStandIn();
			// The public key reaches the store only on the next frame, after which the first-run
			// key exists in prefs.
			BillingManagerBase.Initialize(store);
			Assert.Null(store.public_key);
			Player.Frame();
			Assert.Equal("public key", store.public_key);
			Assert.True(PlayerPrefs.HasKey("BillingManager:FirstRun"));

			int failures = 0;
			var succeeded = new List<string>();
			var canceled = new List<string>();
			BillingManagerBase.OnPurchaseFailure += () => failures++;
			BillingManagerBase.OnPurchaseSucceded += p => succeeded.Add(p.product);
			BillingManagerBase.OnPurchaseCanceled += p => canceled.Add(p.product);

			// An unpaid SKU fails within the call, with no frame in between, and the product stays
			// unowned.
			BillingManagerBase.Purchase("NoAds");
			Assert.Equal(1, failures);
			Assert.False(BillingManagerBase.IsProductPurchased("NoAds"));

			// Once the store marks them paid, purchases succeed in call order. While either
			// product is owned, ShowInterstitial refuses.
			store.MarkPaid("sku.noads");
			store.MarkPaid("sku.vip");
			BillingManagerBase.Purchase("NoAds");
			BillingManagerBase.Purchase("Vip");
			Assert.Equal(new[] { "NoAds", "Vip" }, succeeded);
			Assert.True(BillingManagerBase.IsSKUPurchased("sku.noads"));
			Assert.False(ManagerGoogle.ShowInterstitial(false, false));

			// A refund raises OnPurchaseCanceled and clears ownership. The interstitial stays
			// refused while Vip is owned and is shown only once both are refunded. RunUntil waits
			// for that ad to close.
			store.Refund("sku.noads");
			Assert.Equal(new[] { "NoAds" }, canceled);
			Assert.False(BillingManagerBase.IsProductPurchased("NoAds"));
			Assert.False(ManagerGoogle.ShowInterstitial(false, false));
			store.Refund("sku.vip");
			Assert.True(ManagerGoogle.ShowInterstitial(false, false));
			World.RunUntil(() => !AdsInterop.interstitial_shown);

			succeeded.Clear();
			store.MarkPaid("sku.gems");
			store.MarkPaid("sku.vip");
			// Restore reports only Vip: the paid consumable Gems is left out, and NoAds was
			// refunded.
			BillingManagerBase.RestoreProducts();
			Assert.Equal(new[] { "Vip" }, succeeded);
			// Vip is refunded so its ownership does not carry into later tests.
			store.Refund("sku.vip");
		}

		[Fact]
		public void UnknownProductsLogTheirErrorAndGiveTheEmptyProduct()
		{
			// Unknown names and SKUs are expected to give ProductProperties.empty rather than
			// throw, and to log the key that was not found.
			string logs = World.Logs(() => {
				Assert.Equal(ProductProperties.empty, BillingManagerBase.GetPropertyByName("Nothing"));
				Assert.Equal(ProductProperties.empty, BillingManagerBase.GetPropertyBySku("sku.nothing"));
			});
			Assert.Contains("Purchase Nothing failed - no identifier found", logs);
			Assert.Contains("Purchase sku.nothing failed - no identifier found", logs);
		}
	}
}
