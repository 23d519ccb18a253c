/*
 * Spins the object around its Z axis every frame at speed degrees per second: negative Z when only
 * rightSpin is set, positive when only leftSpin is set, and not at all otherwise. Setting stopSpin
 * or startSpin triggers a one-time iTween that moves speed to 0 or startSpeed over animationTime,
 * through updateValue.
 */
using UnityEngine;
using System.Collections;

public class AlwaysSpin : MonoBehaviour {
	public float animationTime;
	public bool leftSpin;
	public bool stopSpin;
	public bool startSpin;
	private bool isStopping;
	public float startSpeed = 600f;
	public float speed = 100f;
	public bool rightSpin = true;

	void Update () {
		if (leftSpin && !rightSpin) {
			transform.Rotate(Vector3.forward * speed * Time.deltaTime);
		}
		if (!leftSpin && rightSpin) {
			transform.Rotate(-Vector3.forward * speed * Time.deltaTime);
		}
		if (stopSpin) {
			stopSpin = false;
			StartCoroutine(stopTween());
		}
		if (startSpin) {
			startSpin = false;
			StartCoroutine(startTween());
		}
	}

	/// <summary>
	/// While stopping and below 200, the spin ends once the rotation is within 1 degree of 0 or
	/// 180. The object therefore comes to rest at one of those two angles.
	/// </summary>
	void updateValue (float value) {
		speed = value;
		if (isStopping && value < 200f) {
			if (Vector3.Distance(transform.eulerAngles, new Vector3(0f, 0f, 0f)) < 1f || Vector3.Distance(transform.eulerAngles, new Vector3(0f, 0f, 180f)) < 1f) {
				speed = 0f;
				iTween.Stop(gameObject);
			}
		}
	}

	IEnumerator startTween () {
		isStopping = false;
		// Any running tween is stopped and there is a 0.1 s wait, so the old and new tweens don't
		// both drive updateValue.
		iTween.Stop(gameObject);
		yield return new WaitForSeconds(0.1f);
		iTween.ValueTo(gameObject, iTween.Hash("from", speed, "to", startSpeed, "time", animationTime, "onupdate", "updateValue", "onupdatetarget", gameObject));
	}

	IEnumerator stopTween () {
		isStopping = true;
		iTween.Stop(gameObject);
		yield return new WaitForSeconds(0.1f);
		iTween.ValueTo(gameObject, iTween.Hash("from", speed, "to", 0f, "time", animationTime, "onupdate", "updateValue", "onupdatetarget", gameObject));
	}
}
