using UnityEngine;

/// <summary>
/// Holds the colour and width of the lines the player draws. The settings panels save them; they are
/// restored here on Awake, before the panels read them in Start.
/// </summary>
public class DrawingManager : MonoBehaviour {
	public Color colorStart;
	public Color colorEnd;
	public float widthStart;
	public float widthEnd;

	/// <summary>
	/// Where nothing is saved, the inspector values stay.
	/// </summary>
	void Awake () {
		colorStart = RestoreColor(colorStart);
		colorEnd = RestoreColor(colorEnd);
		widthStart = PlayerPrefs.GetFloat("line_width", widthStart);
		widthEnd = PlayerPrefs.GetFloat("line_width", widthEnd);
	}

	Color RestoreColor (Color color) {
		color.r = PlayerPrefs.GetFloat("red_color", color.r);
		color.g = PlayerPrefs.GetFloat("green_color", color.g);
		color.b = PlayerPrefs.GetFloat("blue_color", color.b);
		return color;
	}
}
