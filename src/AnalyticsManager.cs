/*
 * Keeps a single persistent instance that logs a Firebase "Screen" event with the active scene's
 * name at startup and after each later scene load, except loads of build index 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Firebase.Analytics;

public class AnalyticsManager : MonoBehaviour {
	private static AnalyticsManager _instance;

	public static AnalyticsManager Instance {
		get {
			return _instance;
		}
	}

	void Awake () {
		if (_instance != null && _instance != this) {
			Destroy(gameObject);
		} else {
			_instance = this;
		}
	}

	void Start () {
		DontDestroyOnLoad(gameObject.transform);
		FirebaseAnalytics.LogEvent("Screen", "Name", SceneManager.GetActiveScene().name);
	}

	void Update () {
	}

	void OnLevelWasLoaded (int level) {
		if (level != 0) {
			FirebaseAnalytics.LogEvent("Screen", "Name", SceneManager.GetActiveScene().name);
		}
	}
}
