// Stand-in for the Fyber ads SDK (FyberPlugin): a plain ad network with no server behind it. A request
// before Start fails; any other is filled unless a test's own call says there is no ad. Callbacks
// come at once.
using System;
using UnityEngine;

namespace FyberPlugin {
	public enum AdFormat { BANNER, INTERSTITIAL, REWARDED_VIDEO }

	public enum AdStatus { OK, ERROR }

	public class Fyber {
		internal static bool started;
		/// <summary>Set only by a test's own call: requests find no ad.</summary>
		public static bool noFill;
		/// <summary>Set only by a test's own call: the viewer closes interstitials and videos early.</summary>
		public static bool closedEarly;

		public static Fyber With (string appId) {
			return new Fyber();
		}

		public Fyber WithSecurityToken (string securityToken) {
			return this;
		}

		public void Start () {
			started = true;
		}

		internal static void Reset () {
			started = noFill = closedEarly = false;
		}
	}

	public static class IntegrationAnalyzer {
		public static void ShowTestSuite () {
			Debug.Log("Fyber: test suite");
		}
	}

	public static class FyberCallback {
		public static Action<string> NativeError;
		public static Action<Ad> AdAvailable;
		public static Action<AdFormat> AdNotAvailable;
		public static Action<RequestError> RequestFail;
		public static Action<Ad> AdStarted;
		public static Action<AdResult> AdFinished;
	}

	public class Ad {
		public AdFormat AdFormat;

		/// <summary>Shows the ad; an interstitial or video then finishes.</summary>
		public virtual void Start () {
			Debug.Log("Fyber: " + AdFormat + " shown");
			FyberCallback.AdStarted?.Invoke(this);
			FyberCallback.AdFinished?.Invoke(new AdResult { AdFormat = AdFormat, Status = AdStatus.OK, Message = Fyber.closedEarly ? "CLOSE_ABORTED" : "CLOSE_FINISHED" });
		}
	}

	public class BannerAd : Ad {
		public bool shown;

		public override void Start () {
			shown = true;
			Debug.Log("Fyber: BANNER shown");
			FyberCallback.AdStarted?.Invoke(this);
		}

		public void Show () {
			shown = true;
		}

		public void Hide () {
			shown = false;
		}

		public void Destroy () {
			shown = false;
		}
	}

	public class AdResult {
		public AdFormat AdFormat;
		public AdStatus Status;
		public string Message;
	}

	public class RequestError {
		public string Description;
	}

	public class Requester {
		internal AdFormat format;

		public void Request () {
			if (!Fyber.started) {
				Debug.Log("Fyber: " + format + " request failed");
				FyberCallback.RequestFail?.Invoke(new RequestError { Description = "Fyber SDK not started" });
			} else if (Fyber.noFill) {
				Debug.Log("Fyber: no " + format + " ad");
				FyberCallback.AdNotAvailable?.Invoke(format);
			} else {
				Debug.Log("Fyber: " + format + " ad available");
				FyberCallback.AdAvailable?.Invoke(format == AdFormat.BANNER ? new BannerAd { AdFormat = format } : new Ad { AdFormat = format });
			}
		}
	}

	public class BannerRequester : Requester {
		public static BannerRequester Create () {
			return new BannerRequester { format = AdFormat.BANNER };
		}
	}

	public class InterstitialRequester : Requester {
		public static InterstitialRequester Create () {
			return new InterstitialRequester { format = AdFormat.INTERSTITIAL };
		}
	}

	public class RewardedVideoRequester : Requester {
		public static RewardedVideoRequester Create () {
			return new RewardedVideoRequester { format = AdFormat.REWARDED_VIDEO };
		}

		public RewardedVideoRequester NotifyUserOnCompletion (bool notifyUser) {
			return this;
		}
	}
}
