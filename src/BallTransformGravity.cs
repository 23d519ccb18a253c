/*
 * When an object named "TheBall" enters this trigger, its animator plays the ToBlueBall or
 * ToRedBall state, chosen by toBlue.
 */
using UnityEngine;

public class BallTransformGravity : MonoBehaviour {
	public bool toBlue;

	void Start () {
	}

	void Update () {
	}

	void OnTriggerEnter2D (Collider2D other) {
		if (other.name == "TheBall") {
			Animator animator = other.gameObject.GetComponent<Animator>();
			if (toBlue) {
				animator.Play("ToBlueBall");
			} else {
				animator.Play("ToRedBall");
			}
		}
	}
}
