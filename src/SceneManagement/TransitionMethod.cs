/*
 * Serializable set of scene transition options, backed by default int values.
 */
namespace OBTAVEL.SceneManagement{

	[System.Serializable]
	public enum TransitionMethod{ Default, Tween, None }

}
