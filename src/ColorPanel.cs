/*
 * Shows the panel and freezes time, but only in single player. Closing always sets timeScale back
 * to 1.
 */
using UnityEngine;

public class ColorPanel : MonoBehaviour {
	public GameObject panel;

	void Start () {
	}

	void Update () {
	}

	public void OpenPanel () {
		panel.SetActive(true);
		if (MultiplayerManager.instance.isSinglePlayer) {
			Time.timeScale = 0f;
		}
	}

	public void ClosePanel () {
		panel.SetActive(false);
		Time.timeScale = 1f;
	}
}
