using System;
using System.Collections;

namespace OBTAVEL{

	/// <summary>
	/// Для любых задач с полосой загрузки. Reading some file from disc - ILoadable, Loading level - ILoadable, Downloading from internet - ILoadable (Yep).
	/// </summary>
	public interface ILoadable:IEnumerable, IDisposable{

		/// <summary>
		/// Some id. Usually result from ToString()
		/// </summary>
		/// <value>The identifier.</value>
		string 	identifier{get;}

		/// <summary>
		/// Indicates if loading not yet started, is it currently in progress or finished
		/// </summary>
		/// <value><c>true</c> if done and sucess; otherwise, <c>false</c>.</value>
		bool 	isDone{get;}

		/// <summary>
		/// Progress scope is [0-1], where 1 means that process is finished
		/// </summary>
		/// <value>The progress.</value>
		float 	progress{get;}

		/// <summary>
		/// Gets user-friendly string with info about progress (example "1,2 / 3.4 MB"). 
		/// </summary>
		/// <returns>The progress bytes string.</returns>
		string GetProgressBytesString();
	}
}
