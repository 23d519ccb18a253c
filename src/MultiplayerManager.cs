using UnityEngine;

/// <summary>
/// Persistent singleton that tells whether the game being played is single player.
/// </summary>
public class MultiplayerManager : MonoBehaviour {
	public static MultiplayerManager instance;
	public bool isSinglePlayer = true;

	void Awake () {
		if (instance != null && instance != this) {
			Destroy(gameObject);
		} else {
			instance = this;
		}
	}

	void Start () {
		DontDestroyOnLoad(gameObject.transform);
	}
}
