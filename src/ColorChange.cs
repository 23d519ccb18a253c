/*
 * Acts as one colour swatch, whose colour is its own Image colour. At start, it turns on its
 * parent's highlight when it matches the DrawingManager's current colour. Choosing it sets the
 * drawing colour, saves it and moves the highlight to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorChange : MonoBehaviour {
	public GameObject panel;
	public GameObject line;

	void Start () {
		DrawingManager drawingManager = GameObject.Find("DrawingManager").GetComponent<DrawingManager>();
		Color color = gameObject.GetComponent<Image>().color;
		if (color == drawingManager.colorStart) {
			gameObject.transform.parent.GetComponent<Image>().enabled = true;
		}
	}

	void Update () {
	}

	public void OpenPanel () {
		panel.SetActive(true);
	}

	public void ChangeColor () {
		DrawingManager drawingManager = GameObject.Find("DrawingManager").GetComponent<DrawingManager>();
		Color color = gameObject.GetComponent<Image>().color;
		drawingManager.colorStart = color;
		drawingManager.colorEnd = color;
		// Only red, green and blue are saved; alpha is not stored.
		PlayerPrefs.SetFloat("red_color", color.r);
		PlayerPrefs.SetFloat("green_color", color.g);
		PlayerPrefs.SetFloat("blue_color", color.b);
		// All backgrounds tagged ColorsSelectedBackground are turned off before this swatch's
		// parent is turned on, which moves the highlight here.
		GameObject[] backgrounds = GameObject.FindGameObjectsWithTag("ColorsSelectedBackground");
		foreach (GameObject background in backgrounds) {
			background.GetComponent<Image>().enabled = false;
		}
		gameObject.transform.parent.GetComponent<Image>().enabled = true;
		line.GetComponent<Image>().color = color;
	}
}
