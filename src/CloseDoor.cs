/*
 * CloseTheDoor scales the object's Y to finalYScale over one second with iTween. X keeps its value
 * and Z is set to 1.
 */
using UnityEngine;
using System.Collections;

public class CloseDoor : MonoBehaviour {
	public float finalYScale;

	void Start () {
	}

	void Update () {
	}

	public void CloseTheDoor () {
		Vector3 scale = new Vector3(gameObject.transform.localScale.x, finalYScale, 1f);
		Hashtable args = iTween.Hash("scale", scale, "time", 1);
		iTween.ScaleTo(gameObject, args);
	}
}
