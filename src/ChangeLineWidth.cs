/*
 * Links a slider and a preview line to the DrawingManager stroke width, which is saved as
 * "line_width". The width is 0.267 × slider + 0.1, and the preview height is 40 × slider + 10.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeLineWidth : MonoBehaviour {
	public GameObject line;
	public Slider slider;

	void Start () {
		DrawingManager drawingManager = GameObject.Find("DrawingManager").GetComponent<DrawingManager>();
		line.GetComponent<Image>().color = drawingManager.colorStart;
		float width = PlayerPrefs.GetFloat("line_width", 0.2f);
		drawingManager.widthStart = width;
		drawingManager.widthEnd = width;
		// This inverts the width formula. The default 0.2 gives a slider value of about 0.375 and
		// a preview height of about 25.
		float sliderValue = (width - 0.1f) / 0.267f;
		slider.value = sliderValue;
		RectTransform rect = line.GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2(rect.sizeDelta.x, 40f * sliderValue + 10f);
	}

	void Update () {
	}

	public void ValueChangeCheck () {
		RectTransform rect = line.GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2(rect.sizeDelta.x, 40f * slider.value + 10f);
		DrawingManager drawingManager = GameObject.Find("DrawingManager").GetComponent<DrawingManager>();
		// For example, a slider at 0 gives width 0.1 and a slider at 1 gives 0.367. Both ends of
		// the stroke get the same width.
		float width = 0.267f * slider.value + 0.1f;
		drawingManager.widthStart = width;
		drawingManager.widthEnd = width;
		PlayerPrefs.SetFloat("line_width", width);
	}
}
