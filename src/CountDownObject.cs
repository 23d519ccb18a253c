/*
 * A persistent singleton. Its static levelDoubleTime names the level whose countdown
 * CountDownTimer doubles once before resetting it to -1.
 */
using UnityEngine;

public class CountDownObject : MonoBehaviour {
	private static CountDownObject _instance;
	public static int levelDoubleTime;

	public static CountDownObject Instance {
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
	}

	void Update () {
	}
}
