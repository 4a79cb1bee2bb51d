namespace OBTAVEL {
	/// <summary>
	/// Интерфейс для внешних view линка, используется для того чтобы абстрагироваться
	/// от взаимодействия с конкретными объектами
	/// </summary>
	public interface IExternalLinkView{

		/// <summary>
		/// Свойство для проверки того, является ли вью статичным
		/// </summary>
		/// <value><c>true</c> если статично; else, <c>false</c>.</value>
		bool 	IsStatic{get;}

		/// <summary>
		/// Включает/Выключает отображение вью
		/// </summary>
		/// <param name="param">If set to <c>true</c> param.</param>
		void 	Show(bool param);
	}
}
