/*
 * Works out the pixel size and screen placement of ad banners in Unity. A static constructor fills
 * a table of reference profiles, each a screen resolution paired with a banner size, in ascending
 * aspect order. GetAdSizeForScreen picks the profile whose aspect is nearest the screen's
 * long-to-short ratio. It then scales the requested AdSize by that profile's banner scale times
 * the ratio of the screen's long side to the profile's long side. GetBannerTopLeftCorner places a
 * size by AdPosition in top-down Screen coordinates, GetBannerRect joins both into a Rect, and
 * DrawBannerRectGUI draws it as a half-transparent debug button.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OBTAVEL.ADS{
	public static class AdUtils {
		/// <summary>
		/// Reference profile: a screen resolution and the banner pixel size made for it. aspect is
		/// width over height of that resolution; banner_scale is banner width over the standard
		/// 320-wide banner, so 640 wide gives 2.
		/// </summary>
		private class BannerProp{
			public float aspect;
			public float banner_scale;
			public Vector2 resolution;
			public BannerProp( Vector2 banner_size, Vector2 resolution ){
				aspect = resolution.x / resolution.y;
				this.resolution = resolution;
				banner_scale = banner_size.x / AdSize.Standard_banner_320x50.w;
			}
			/// <summary>
			/// Ratio of the real screen's long side to the profile's long side, so orientation does
			/// not matter; 1280x720 against the 1920x1080 profile gives 0.667.
			/// </summary>
			public float GetScreenScale( float width, float height ){
				return Mathf.Max(width,height) / Mathf.Max( resolution.x, resolution.y );
			}
			public Vector2 GetAdSizeOnScreen( AdSize ad_size, float screen_width, float screen_height ){
				float screen_scale = GetScreenScale( screen_width, screen_height );
				float real_scale	= banner_scale * screen_scale;
				// Smart banners and a null size span the full current Screen.width, whatever width
				// was passed, at a height of 40 times the combined scale; other sizes scale the
				// ad's own dimensions.
				if ( ad_size == AdSize.Smart_banner || ad_size == null ){
					return new Vector2( Screen.width, 40f*real_scale );
				}	
				return ad_size.ToVector2() * real_scale;		
			}
		}

		/// <summary>
		/// Profiles in ascending aspect order, filled once by the static constructor; GetBannerProp
		/// relies on that order.
		/// </summary>
		private static List<BannerProp> banner_aspects;

		/// <summary>
		/// Вычисляет левый верхний угол баннера на экране относительно его позиции
		/// </summary>
		public static Vector2 GetBannerTopLeftCorner( this AdPosition ad_position, Vector2 ad_size_px ){
			// Measured from the top-left of Screen with y growing downward, so bottom anchors
			// subtract the banner height. Example: Bottom_Centered with a 240x38 banner on 800x480
			// gives (280, 442). Undefined matches no case and stays at (0,0).
			Vector2 left_top_corner = Vector2.zero;
			switch( ad_position ){
				case AdPosition.Bottom_Centered:
					left_top_corner.y = Screen.height - ad_size_px.y;
					left_top_corner.x = Screen.width * 0.5f - ad_size_px.x * 0.5f;
					break;
				case AdPosition.Top_Centered:
					left_top_corner.y = 0;
					left_top_corner.x = Screen.width * 0.5f - ad_size_px.x * 0.5f;
					break;
				case AdPosition.Bottom_Left:
					left_top_corner.y = Screen.height - ad_size_px.y;
					left_top_corner.x = 0;
					break;
				case AdPosition.Bottom_Right:
					left_top_corner.y = Screen.height - ad_size_px.y;
					left_top_corner.x = Screen.width - ad_size_px.x;
					break;
				case AdPosition.Top_Left:
					left_top_corner.y = 0;
					left_top_corner.x = 0;
					break;
				case AdPosition.Top_Right:
					left_top_corner.y = 0;
					left_top_corner.x = Screen.width - ad_size_px.x;
					break;
				case AdPosition.Middle_Centered:
					left_top_corner.y = Screen.height * 0.5f - ad_size_px.y*0.5f;
					left_top_corner.x = Screen.width * 0.5f - ad_size_px.x * 0.5f;
					break;
				case AdPosition.Middle_Left:
					left_top_corner.y = Screen.height * 0.5f - ad_size_px.y*0.5f;
					left_top_corner.x = 0;
					break;
				case AdPosition.Middle_Right:
					left_top_corner.y = Screen.height * 0.5f - ad_size_px.y*0.5f;
					left_top_corner.x = Screen.width - ad_size_px.x;
					break;
			}
			return left_top_corner;
		}

		/// <summary>
		/// Walks to the first profile whose aspect is at least the requested one, then steps back
		/// one if the previous profile is strictly closer; ties keep the later profile. Example:
		/// 1.4 stops at 1.667, but 1.4 is nearer 1.333, so index 0 wins. An aspect above every
		/// entry ends the loop on the last profile; null comes back only for an empty table.
		/// </summary>
		private static BannerProp GetBannerProp( float aspect ){
			int idx = -1;
			for( int i = 0; i < banner_aspects.Count; i++ ){
				idx = i;
				if ( aspect <= banner_aspects[idx].aspect ){
					if ( idx > 0 && aspect - banner_aspects[idx-1].aspect < banner_aspects[idx].aspect - aspect ){
						--idx;
					}
					break;
				}
			}
			if ( idx < 0 ){
				return null;
			}
			return banner_aspects[idx];
		}

		public static Vector2 GetAdSizeForScreen( this AdSize ad_size, float screen_width, float screen_height ){
			// Long side over short side, so portrait and landscape share a profile. Example:
			// 2560x1440 gives 1.778, picks the 1920x1080 profile, a screen scale of 1.333 and an
			// overall scale of 4.4.
			float aspect = Mathf.Max(screen_width, screen_height) / Mathf.Min(screen_width, screen_height);
			BannerProp aspect_info = GetBannerProp( aspect );
			if( aspect_info != null ){
				return aspect_info.GetAdSizeOnScreen( ad_size, screen_width, screen_height );
			}	
			return Vector2.zero;
		}

		public static Vector2 GetAdSizeForCurrentScreen( this AdSize ad_size ){
			return GetAdSizeForScreen( ad_size, Screen.width, Screen.height );
		}

		/// <summary>
		/// Entries must stay in ascending aspect order for the nearest-match search; two banner
		/// sizes carry an extra 1.1 factor.
		/// </summary>
		static AdUtils(){
			// Настраиваем аспекты баннеров: размер баннера и разрешение экрана, для которого он задан
			List<BannerProp> aspects = new List<BannerProp>();
			aspects.Add( new BannerProp(new Vector2( 640, 100), new Vector2(2048, 1536) ) ); // aspect = 2048/1536 = 1.(3), banner_scale = 640/320 = 2
			aspects.Add( new BannerProp(new Vector2( 480,  75), new Vector2( 800,  480) ) ); // aspect = 800/480  = 1.(6), banner_scale 480/320 = 1.5 
			aspects.Add( new BannerProp(new Vector2( 960, 150)*1.1f, new Vector2(1920, 1080) ) ); // aspect = 1920/1080 = 1.(7) banner_scale = 960*1.1/320 = 3.3
			aspects.Add( new BannerProp(new Vector2( 640, 100), new Vector2(1280,  640) ) ); // aspect = 1280/640 = 2,      banner_scale = 640/320 = 2
			aspects.Add( new BannerProp(new Vector2( 480,  75)*1.1f, new Vector2(1110,  540) ) ); // aspect = 1110/540 = 2.0(5), banner_scale = 480*1.1/320 = 1.65
			
			banner_aspects = aspects;
		}

		public static void DrawBannerRectGUI( AdSize banner_size, AdPosition banner_pos, float aspect = 0, Color color = new Color(), string label = "" ){
			// A null size falls back to the standard 320x50 banner; aspect 0 means the current
			// screen decides the profile.
			if ( banner_size == null ){
				banner_size = AdSize.Standard_banner_320x50;
			}
			
			GUI.Button( GetBannerRect( banner_size, banner_pos, aspect, color ), label + banner_size.ToString() + "\nDebug content overlap at\n800x480 and 2960x1440 resolutions");
		}

		/// <summary>
		/// Size comes from the given width and height, but the corner is still placed against the
		/// current Screen.
		/// </summary>
		public static Rect GetBannerRect( AdSize banner_size, AdPosition banner_pos, int width, int height ){
			Vector2 size = GetAdSizeForScreen( banner_size, width, height );
			Vector2 topLeft = GetBannerTopLeftCorner( banner_pos, size );
			return new Rect( topLeft.x, topLeft.y, size.x, size.y );
		}

		public static Rect GetBannerRect( AdSize banner_size, AdPosition banner_pos, float aspect ){
			Vector2 size = Vector2.zero;
			// Zero aspect sizes for the current screen; any other value chooses the profile by
			// that aspect yet still scales against the current Screen dimensions.
			if( aspect == 0 ){
				size = GetAdSizeForCurrentScreen( banner_size ); 
			}else{
				BannerProp aspect_info = GetBannerProp( aspect );
				if ( aspect_info != null ){
					size = aspect_info.GetAdSizeOnScreen( banner_size, Screen.width, Screen.height );
				}
			}
			Vector2 topLeft = GetBannerTopLeftCorner( banner_pos, size ); 
			return new Rect( topLeft.x, topLeft.y, size.x, size.y );
		}

		public static Rect GetBannerRect( AdSize banner_size, AdPosition banner_pos, float aspect, Color color ){
			// An all-zero Color counts as unset and becomes white; alpha is forced to 0.5, and
			// GUI.color stays set after the call for later GUI drawing.
			if ( color == new Color() ) {
				color = Color.white;
			}
			color.a = 0.5f;
			GUI.color = color;
			return GetBannerRect( banner_size, banner_pos, aspect );
		}
	}
}
