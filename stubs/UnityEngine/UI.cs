// Stand-in of the Unity engine's UI and event system: components that hold their values and draw nothing.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic {}

	public class Text : Graphic
	{
		public string text = "";
		public TextAnchor alignment;
	}

	public class GraphicRaycaster : MonoBehaviour {}

	public class CanvasScaler : MonoBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

		/// <summary>
		/// Both modes are only stored, unlike Unity, where CanvasScaler rescales the canvas by
		/// them.
		/// </summary>
		public ScaleMode uiScaleMode;
		public ScreenMatchMode screenMatchMode;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour {}

	public class StandaloneInputModule : MonoBehaviour
	{
		public bool forceModuleActive;
	}
}

namespace UnityEngine.Serialization
{
	[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : System.Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) {}
	}
}
