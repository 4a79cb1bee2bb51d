using System.Collections.Generic;

namespace OBTAVEL.ADS.Core{
	public abstract class InterstitialAdsBaseOffer : ISceneOffer{
		/// <summary>
		/// Список сцен, на которых межстраничная реклама не показывается
		/// </summary>
		/// <returns><c>null</c>, если реклама может показываться на всех сценах,
		/// в остальных случаях - набор строк имён сцен</returns>
		public abstract HashSet<string> ScenesList();

		/// <summary>
		/// Skips scenes in ScenesList (null means none are excluded). The dialog hook runs only
		/// after ManagerGoogle reports that an interstitial was shown.
		/// </summary>
		public virtual OfferReply TryShow( string current_scene, string target_scene ){
			HashSet<string> sceneList = ScenesList();
			if ( sceneList != null && sceneList.Contains( current_scene ) )
			{
				return OfferReply.Skipped;
			}
			if ( ManagerGoogle.ShowInterstitial(false, false) )
			{
				OnShowDialog( current_scene, target_scene );
				return OfferReply.ShowWithAds;
			}
			return OfferReply.Skipped;
		}

		protected abstract void OnShowDialog(string current_scene, string target_scene);

		public bool IsEmpty(){	
			return false;
		}

		/// <summary>
		/// Fixed low priority, so offers with higher values are tried first.
		/// </summary>
		public int priority {
			get{
				return -300;
			}
		}

		public string OfferScene(){
			return null;
		}
	}
}
