// Stand-in for Unity's UI (UnityEngine.UI): the components hold what the scripts set; nothing is drawn.
namespace UnityEngine.UI {
	public class Image : Behaviour {
		public Color color = new Color(1f, 1f, 1f);
	}

	public class RawImage : Behaviour {
		public Texture2D texture;
	}

	/// <summary>The scene calls its On Value Changed handlers after setting value.</summary>
	public class Slider : Behaviour {
		public float value;
	}

	public class Text : Behaviour {
		public string text = string.Empty;
	}
}
