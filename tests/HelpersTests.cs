/*
 * Checks the helpers that turn platform, settings and screen metrics into strings and geometry. It
 * covers bundle paths, platform folders, market URLs, version numbers, ProviderParams lookups, ad
 * sizes, banner positions and rects. The expected values rest on the stub defaults of 1920 by 1080
 * pixels, 160 dpi and Android. Tests that change the platform or dpi put them back in finally.
 */
using OBTAVEL;
using OBTAVEL.ADS;
using OBTAVEL.AssetBundles;
using UnityEngine;
using Xunit;
using Language = OBTAVEL.Languages.Language;

namespace Tests
{
	public class HelpersTests : WorldTest
	{
		[Fact]
		public void BundlePathsInAPlayerAndInTheEditor()
		{
			OBTAVELSettings.settings.global_assets_version = 3;
			var bundle = new PathToBundle("P/", "menu");
			// The path runs prefix, platform folder, the settings version, then the lower-case
			// language joined to the bundle name: P/ + AndroidBundles + 3 + germanmenu.
			Assert.Equal("P/AndroidBundles/3/germanmenu", bundle.Path(Language.German));
			// A version string given to Path replaces the settings version, and with no language
			// the bare name remains.
			Assert.Equal("P/AndroidBundles/7/menu", bundle.Path("7"));
			// Without a prefix, the path starts at streamingAssetsPath and has no version folder.
			Assert.Equal(Application.streamingAssetsPath + "/AndroidBundles/menu", new PathToBundle("menu").Path());
			Application.platform = RuntimePlatform.LinuxEditor;
			try
			{
				// In an editor, the prefix and version give way to a fixed folder under Assets.
				Assert.Equal("Assets/BundlesStorage/CompiledBundles/LinuxEditorBundles/menu", bundle.Path());
			}
			finally
			{
				Application.platform = RuntimePlatform.Android;
			}
		}

		/// <summary>
		/// Editor and player share one Standalone folder per desktop system, and iPhone maps to
		/// iOSBundles.
		/// </summary>
		[Theory]
		[InlineData(RuntimePlatform.OSXEditor, "StandaloneOSXBundles")]
		[InlineData(RuntimePlatform.OSXPlayer, "StandaloneOSXBundles")]
		[InlineData(RuntimePlatform.WindowsPlayer, "StandaloneWindowsBundles")]
		[InlineData(RuntimePlatform.WindowsEditor, "StandaloneWindowsBundles")]
		[InlineData(RuntimePlatform.Android, "AndroidBundles")]
		[InlineData(RuntimePlatform.IPhonePlayer, "iOSBundles")]
		[InlineData(RuntimePlatform.WebGLPlayer, "WebGLPlayerBundles")]
		public void PlatformFolderNames(RuntimePlatform platform, string folder)
		{
			Assert.Equal(folder, PathToBundle.GetPlatformFolderName(platform));
		}

		[Theory]
		[InlineData(RuntimePlatform.Android, "com.example.game", "market://details?id=com.example.game")]
		[InlineData(RuntimePlatform.IPhonePlayer, "id42", "itms-apps://itunes.apple.com/app/id42")]
		[InlineData(RuntimePlatform.WSAPlayerX86, "com.example.game", "ms-windows-store:navigate?appid=com.example.game")]
		[InlineData(RuntimePlatform.WebGLPlayer, "com.example.game", "")]
		public void MarketUrlsFollowThePlatform(RuntimePlatform platform, string alias, string url)
		{
			// iOS takes ios_app_alias in place of the identifier, and WebGL gives an empty URL.
			OBTAVELSettings.settings.ios_app_alias = "id42";
			Application.platform = platform;
			try
			{
				Assert.Equal(alias, ConstSettings.GetApplicationAlias());
				Assert.Equal(url, ConstSettings.GetApplicationMarketURL());
			}
			finally
			{
				Application.platform = RuntimePlatform.Android;
			}
		}

		[Fact]
		public void ShortAliasesAndVersionNumbers()
		{
			// An alias of "a" gives an empty URL and a log saying it is empty.
			Assert.Contains("is empty", World.Logs(() => Assert.Equal("", ConstSettings.GetApplicationMarketURL("a"))));
			// "1.2.10" gives 1210 and "beta" gives 0. With no argument, the stub's
			// Application.version of "1.0" gives 10.
			Assert.Equal(1210u, ConstSettings.GetVersionNumber("1.2.10"));
			Assert.Equal(0u, ConstSettings.GetVersionNumber("beta"));
			Assert.Equal(10u, ConstSettings.GetVersionNumber());
		}

		[Fact]
		public void ProviderParamsIndexers()
		{
			var provider = new ProviderParams();
			// The int indexer gives a name by position. Index 29, one past the 29 names the
			// string[] conversion returns, still gives a string. The string indexer gives a
			// position, or -1 when the name is unknown.
			Assert.Equal(ProviderParams.NEATPLUG_BANNER_ID, provider[0]);
			Assert.Equal("####", provider[29]);
			Assert.Equal(3, provider[ProviderParams.GOOGLEADS_BANNER_ID]);
			Assert.Equal(-1, provider["UNKNOWN"]);
			string[] all = provider;
			Assert.Equal(29, all.Length);
			Assert.Equal("HOMEADS_NATIVE_ID", ProviderParams.FromObsoleteOrder(2));
			Assert.Equal(ProviderParams.HIGHGAD_INTERSTITIAL_ID, ProviderParams.FromObsoleteOrder(17));
		}

		[Fact]
		public void AdSizesForScreens()
		{
			// The 320x50 ratio of 6.4 is kept, since 1056 / 165 = 6.4. A smart banner takes the
			// full stub width of 1920 and a height of 132.
			Vector2 wide = AdSize.Standard_banner_320x50.GetAdSizeForScreen(1920, 1080);
			Assert.Equal(1056f, wide.x, 2);
			Assert.Equal(165f, wide.y, 2);
			Vector2 near_four_thirds = AdSize.Standard_banner_320x50.GetAdSizeForScreen(1000, 1400);
			Assert.Equal(437.5f, near_four_thirds.x, 2);
			Vector2 smart = AdSize.Smart_banner.GetAdSizeForScreen(1920, 1080);
			Assert.Equal(Screen.width, smart.x);
			Assert.Equal(132f, smart.y, 2);
		}

		[Theory]
		[InlineData(AdPosition.Top_Centered, 910, 0)]
		[InlineData(AdPosition.Top_Left, 0, 0)]
		[InlineData(AdPosition.Top_Right, 1820, 0)]
		[InlineData(AdPosition.Bottom_Centered, 910, 1030)]
		[InlineData(AdPosition.Bottom_Left, 0, 1030)]
		[InlineData(AdPosition.Bottom_Right, 1820, 1030)]
		[InlineData(AdPosition.Middle_Centered, 910, 515)]
		[InlineData(AdPosition.Middle_Left, 0, 515)]
		[InlineData(AdPosition.Middle_Right, 1820, 515)]
		[InlineData(AdPosition.Undefined, 0, 0)]
		public void BannerCorners(AdPosition position, float x, float y)
		{
			// For a 100x50 banner on 1920x1080, centred x is (1920 - 100) / 2 = 910, right x is
			// 1820, bottom y is 1080 - 50 = 1030 and middle y is 515. Undefined gives the origin.
			Vector2 corner = position.GetBannerTopLeftCorner(new Vector2(100, 50));
			Assert.Equal(x, corner.x);
			Assert.Equal(y, corner.y);
		}

		[Fact]
		public void BannerRects()
		{
			// A third argument of 0 is expected to mean the full screen, matching the explicit
			// 1920 by 1080 call.
			Rect own = AdUtils.GetBannerRect(AdSize.Standard_banner_320x50, AdPosition.Top_Left, 0f);
			Rect screen = AdUtils.GetBannerRect(AdSize.Standard_banner_320x50, AdPosition.Top_Left, Screen.width, Screen.height);
			Assert.Equal(screen, own);
			// A colour argument also sets GUI.color. Black gives black at alpha 0.5, and new
			// Color() gives white at alpha 0.5.
			Rect four_thirds = AdUtils.GetBannerRect(AdSize.Standard_banner_320x50, AdPosition.Top_Left, 1.4f, Color.black);
			Assert.Equal(600f, four_thirds.width, 2);
			Assert.Equal(new Color(0, 0, 0, 0.5f), GUI.color);
			AdUtils.GetBannerRect(AdSize.Standard_banner_320x50, AdPosition.Top_Left, 0f, new Color());
			Assert.Equal(new Color(1, 1, 1, 0.5f), GUI.color);
		}

		[Fact]
		public void AdSizeEqualityAndPixels()
		{
			// AdSize compares by value. Comparing a real size with null gives false, and Equals
			// rejects other types.
			Assert.True(new AdSize(320, 50) == AdSize.Standard_banner_320x50);
			Assert.True(AdSize.Standard_banner_320x50 != AdSize.Large_banner_320x100);
			Assert.False(AdSize.Standard_banner_320x50 == null);
			Assert.True(AdSize.Standard_banner_320x50.Equals(new AdSize(320, 50)));
			Assert.False(AdSize.Standard_banner_320x50.Equals("320x50"));
			Screen.dpi = 320f;
			try
			{
				// At 320 dpi, twice the stub default of 160, 320x50 becomes 640x100 pixels, and a
				// null size gives zero.
				Assert.Equal(new Vector2(640, 100), AdSize.Standard_banner_320x50.ConvertToPixels());
				Assert.Equal(Vector2.zero, AdSize.ConvertToPixels(null));
			}
			finally
			{
				Screen.dpi = 160f;
			}
		}
	}
}
