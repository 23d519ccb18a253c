/*
 * Swaps the body's gravity every 4 seconds: downward with a red tint, then upward (scale -1) with
 * a blue tint. goDown and goUp start each other in turn, beginning with goDown at Start.
 */
using UnityEngine;
using System.Collections;

public class ChangeGravity : MonoBehaviour {

	void Start () {
		StartCoroutine(goDown());
	}

	void Update () {
	}

	IEnumerator goUp () {
		gameObject.GetComponent<Rigidbody2D>().gravityScale = -1f;
		gameObject.GetComponent<SpriteRenderer>().color = new Color(0f, 0.75f, 1f);
		yield return new WaitForSeconds(4f);
		StartCoroutine(goDown());
	}

	IEnumerator goDown () {
		gameObject.GetComponent<Rigidbody2D>().gravityScale = 1f;
		gameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 0f, 0f);
		yield return new WaitForSeconds(4f);
		StartCoroutine(goUp());
	}
}
