using OBTAVEL;
using System.Collections.Generic;
using UnityEngine;

namespace OBTAVEL{
	/// <summary>
	/// Интерфейс объекта, который предоставляется оффер-диспетчеру для показа какого-либо сообщения.
	/// </summary>
	public interface ISceneOffer{
		/// <summary>
		/// Производит попытку демонстрации оффера
		/// </summary>
		/// <param name="current_scene">Текущая сцена</param>
		/// <param name="target_scene">Сцена, на которую происходит переход</param>
		/// <returns>
		/// <c>Skipped</c> если оффер пропущен
		/// <c>ShownNoAds</c> если оффер показан без рекламы
		/// <c>ShowWithAds</c> если оффер показал рекламу
		/// </returns>
		OfferReply TryShow ( string current_scene, string target_scene ); 

		/// <summary>
		/// Оффер пустой - у него нет работы
		/// </summary>
		/// <returns><c>true</c>, если нет работы для оффера, иначе <c>false</c>.</returns>
		bool IsEmpty();

		/// <summary>
		/// Приоритет оффера, чем выше значение - тем больше приоритет.
		/// </summary>
		int priority{
			// Compared against other offers; InterstitialAdsBaseOffer uses -300.
			get;
		}

		/// <summary>
		/// Для объекта оффера - список сцен, связанных с показом оффера
		/// </summary>
		/// <returns> объект с перечисленными названиями сцен, либо null</returns>
		HashSet<string> ScenesList();

		/// <summary>
		/// Scene associated with the offer; may be null, as InterstitialAdsBaseOffer returns.
		/// </summary>
		string OfferScene( );
	}
}
