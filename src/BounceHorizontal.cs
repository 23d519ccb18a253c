/*
 * Moves the object back and forth along its local X axis at speed units per second, turning around
 * at leftPos and rightPos. It can pass a bound by up to one frame's step before turning.
 */
using UnityEngine;

public class BounceHorizontal : MonoBehaviour {
	public float speed = 5f;
	public bool goingLeft = true;
	public float leftPos = -5f;
	public float rightPos = 5f;

	void Update () {
		if (goingLeft) {
			transform.localPosition += Vector3.left * speed * Time.deltaTime;
			if (transform.localPosition.x <= leftPos) {
				goingLeft = false;
			}
		} else {
			transform.localPosition += Vector3.right * speed * Time.deltaTime;
			if (transform.localPosition.x >= rightPos) {
				goingLeft = true;
			}
		}
	}
}
