// Small working replacement for iTween: linear value and scale tweens (no caller asks for easing),
// run as a component of the tweened object in frames on scaled time.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	Hashtable args;
	Vector3 scaleFrom;
	float elapsed;

	public static Hashtable Hash (params object[] args) {
		Hashtable table = new Hashtable();
		for (int i = 0; i < args.Length; i += 2) {
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	/// <summary>Sends onupdate with the float value to onupdatetarget each frame, ending on to.</summary>
	public static void ValueTo (GameObject target, Hashtable args) {
		target.AddComponent<iTween>().args = args;
	}

	/// <summary>Moves localScale to scale.</summary>
	public static void ScaleTo (GameObject target, Hashtable args) {
		iTween tween = target.AddComponent<iTween>();
		tween.args = args;
		tween.scaleFrom = target.transform.localScale;
	}

	/// <summary>Ends the tweens of the object.</summary>
	public static void Stop (GameObject target) {
		target.components.RemoveAll(component => component is iTween);
	}

	void Update () {
		if (!gameObject.components.Contains(this)) {
			return;
		}
		elapsed += Time.deltaTime;
		float t = Math.Min(elapsed / Convert.ToSingle(args["time"]), 1f);
		if (args.ContainsKey("scale")) {
			Vector3 to = (Vector3)args["scale"];
			transform.localScale = new Vector3(Lerp(scaleFrom.x, to.x, t), Lerp(scaleFrom.y, to.y, t), Lerp(scaleFrom.z, to.z, t));
		} else {
			float value = Lerp((float)args["from"], (float)args["to"], t);
			((GameObject)args["onupdatetarget"]).SendMessage((string)args["onupdate"], value);
		}
		if (t >= 1f) {
			gameObject.components.Remove(this);
		}
	}

	static float Lerp (float from, float to, float t) {
		return t >= 1f ? to : from + (to - from) * t;
	}
}
