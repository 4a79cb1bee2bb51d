using System;

namespace OBTAVEL.Audio
{
	/// <summary>
	/// Settings for one audio group. FX, VOICE and MUSIC are the indices of the main groups.
	/// </summary>
	[Serializable]
	public struct AudioGroupSettings
	{
		// Don't forget to add New Group to one of the main group.
		public const int FX = 0;
		public const int VOICE = 1;
		public const int MUSIC = 2;

		public bool isMusicLike;
		public bool isSoloGroup;
		public float volume_multiplier;

		public AudioGroupSettings(bool isMusicLike, bool isSoloGroup, float volume_multiplier)
		{
			this.isMusicLike = isMusicLike;
			this.isSoloGroup = isSoloGroup;
			this.volume_multiplier = volume_multiplier;
		}
	}
}
