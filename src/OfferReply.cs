namespace OBTAVEL{

	/// <summary>
	/// Результаты попытки предложить партнерский оффер
	/// </summary>
	public enum OfferReply : byte{ 
		/// <summary>
		/// Скипнут, не нашлось условий для показа
		/// </summary>
		Skipped,
		/// <summary>
		/// показаный, при этом - нет рекламы
		/// </summary>
		ShownNoAds,
		/// <summary>
		/// показанный с рекламой
		/// </summary>
		ShowWithAds
	}
}
