using UnityEngine;
using OBTAVEL.ADS;

namespace OBTAVEL{
	/// <summary>
	/// Creates and removes a link; calls are expected in pairs.
	/// </summary>
	public interface IExternalLinkBuilder{
		/// <summary>
		/// Создает линк
		/// </summary>
		void CreateLink();

		/// <summary>
		/// Удаляет линк
		/// </summary>
		void DestroyLink();
	}
}
