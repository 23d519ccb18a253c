/*
 * When a Ball- or OtherBall-tagged body hits this object, it gets an impulse along this object's
 * up axis, scaled by magnitude, and a sound plays.
 */
using UnityEngine;

public class Bounce : MonoBehaviour {
	public float magnitude;
	public AudioClip clip;

	void Start () {
	}

	void Update () {
	}

	void OnCollisionEnter2D (Collision2D other) {
		if (other.gameObject.tag == "Ball" || other.gameObject.tag == "OtherBall") {
			Rigidbody2D body = other.gameObject.GetComponent<Rigidbody2D>();
			body.AddForce(gameObject.transform.up * magnitude, ForceMode2D.Impulse);
			Play2DClipAtPoint();
		}
	}

	/// <summary>
	/// Plays the clip at full volume without 3D positioning, on a throwaway object that is
	/// destroyed after the clip's length.
	/// </summary>
	public void Play2DClipAtPoint () {
		GameObject tempAudio = new GameObject("TempAudio");
		AudioSource source = tempAudio.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = 1f;
		source.spatialBlend = 0f;
		source.Play();
		Destroy(tempAudio, clip.length);
	}
}
