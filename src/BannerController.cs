/*
 * Ties the banner to this object through AdsController.Instance: it shows on start and on resume,
 * and is destroyed on pause and when this object is destroyed. Each step runs only when ads are
 * enabled.
 */
using UnityEngine;

public class BannerController : MonoBehaviour {

	void Start () {
		if (AdsController.adsEnabled) {
			AdsController.Instance.RequestAndShowBanner();
		}
	}

	void Update () {
	}

	void OnApplicationPause (bool isPaused) {
		if (isPaused) {
			if (AdsController.adsEnabled) {
				AdsController.Instance.HideBannerAndDestroy();
			}
		} else if (AdsController.adsEnabled) {
			AdsController.Instance.RequestAndShowBanner();
		}
	}

	void OnDestroy () {
		if (AdsController.adsEnabled) {
			AdsController.Instance.HideBannerAndDestroy();
		}
	}
}
