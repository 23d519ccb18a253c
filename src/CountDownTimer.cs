/*
 * Runs a countdown only in scenes that contain an object named "isCountDown". The time comes from
 * timetable by level number (build index - 1) and is doubled once for
 * CountDownObject.levelDoubleTime. At zero it pauses the game and shows timeOutPanel. StopTimer
 * freezes the count.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CountDownTimer : MonoBehaviour {
	public GameObject timeOutPanel;
	private float time;
	private bool stopped;
	/// <summary>
	/// Seconds allowed for each level, at index level - 1.
	/// </summary>
	private float[] timetable = new float[] {
		10f, 10f, 15f, 15f, 15f, 15f, 15f, 15f, 15f, 15f,
		20f, 15f, 15f, 15f, 10f, 15f, 15f, 20f, 15f, 15f,
		15f, 30f, 25f, 30f, 10f, 10f, 35f, 10f, 120f, 90f,
		30f, 15f, 15f, 40f, 60f, 40f, 30f, 20f, 15f, 15f,
		15f, 15f, 10f, 5f, 25f, 90f, 30f, 30f, 30f, 30f,
		25f, 40f, 15f, 50f, 30f, 45f, 40f, 50f, 15f, 35f,
		25f, 30f, 15f, 20f, 60f, 120f, 30f, 30f, 30f, 60f,
		30f, 40f, 35f, 35f, 120f, 45f, 30f, 50f, 20f, 120f,
		15f, 20f, 60f, 30f, 30f, 20f, 60f, 60f, 30f, 40f,
		15f, 20f, 10f, 40f, 30f, 60f, 80f, 45f, 15f, 60f,
		10f, 20f, 25f, 20f, 30f, 20f, 20f, 20f, 20f, 30f,
		25f, 40f, 10f, 20f, 40f, 20f, 20f, 20f, 60f, 60f
	};

	void Start () {
		GameObject countDownMarker = GameObject.Find("isCountDown");
		if (countDownMarker != null) {
			gameObject.SetActive(true);
			// For example, build index 2 is level 1, which gets timetable[0] = 10 s. Levels past
			// the table get 120 s.
			int level = SceneManager.GetActiveScene().buildIndex - 1;
			if (level <= timetable.Length) {
				time = timetable[level - 1];
				if (level == CountDownObject.levelDoubleTime) {
					time = time * 2f;
				}
				CountDownObject.levelDoubleTime = -1;
			} else {
				time = 120f;
			}
		} else {
			gameObject.SetActive(false);
		}
		// Unpauses the game, in case a previous timeout left timeScale at 0.
		Time.timeScale = 1f;
	}

	void Update () {
		if (!stopped) {
			if (time > 0f) {
				time -= Time.deltaTime;
			} else {
				// Setting -1 makes the display read 00:00. This branch runs again every frame
				// until StopTimer is called.
				time = -1f;
				Time.timeScale = 0f;
				timeOutPanel.SetActive(true);
			}
		}
		WriteTimer();
	}

	void WriteTimer () {
		// Adding 1 before truncating rounds the display up. For example, 9.3 s becomes 10, shown
		// as 00:10, and 125.5 s becomes 126, shown as 02:06.
		int minutes = (int)(time + 1f) / 60;
		int seconds = (int)(time + 1f) % 60;
		gameObject.GetComponentInChildren<Text>().text = (minutes < 10 ? "0" + minutes : minutes.ToString()) + ":" + (seconds < 10 ? "0" + seconds : seconds.ToString());
	}

	public void StopTimer () {
		stopped = true;
	}
}
