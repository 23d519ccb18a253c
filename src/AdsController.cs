/*
 * Runs the game's ads through the Fyber SDK, and also shows the game's own image ads that are
 * downloaded from a server and cached on the device. One instance survives across scenes and is
 * reached through Instance. SDK callbacks keep a loaded interstitial and banner until they are
 * shown, and they report rewarded-video failures to a caller's callback. Own ads are fetched when
 * 24 hours have passed since the last successful fetch or when ADS_VERSION changes. Images are
 * saved as PNG files in the temporary cache, and their store links are kept in PlayerPrefs.
 * Firebase Messaging handlers open a link from a notification the user tapped.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using FyberPlugin;
using Firebase.Messaging;
using Firebase.Analytics;

public class AdsController : MonoBehaviour {
	public string appId;
	public string securityToken;
	private static AdsController _instance;
	public Ad interstitialAd;
	public BannerAd bannerAd;
	private bool requestingInterstitial;
	private bool requestingRewardedAd;
	private OnVideoFailed CallBackFunction;
	public OwnAdsRepository adsRepository;
	/// <summary>
	/// Index of the own ad shown now. The value -1 means none is shown or its image failed to load,
	/// so OpenPlayStore falls back to DEFAULT_URLS. getNextAd advances it.
	/// </summary>
	private int currentAd = -1;

	/// <summary>
	/// getImage creates the texture at this size before LoadImage, and LoadImage then resizes it to
	/// the size of the stored PNG.
	/// </summary>
	private static int adWidth = 1055;
	private static int adHeight = 198;
	/// <summary>
	/// checkAd compares the retries and levels counters with this value: at MAX_PLAYS - 1 (2) it
	/// preloads an interstitial, and at MAX_PLAYS (3) or more it shows one.
	/// </summary>
	public static int MAX_PLAYS = 3;
	public static int retries = 0;
	public static int levels = 0;
	public static bool adsEnabled = true;
	/// <summary>
	/// Saved to PlayerPrefs after each successful server response. Start fetches again whenever the
	/// saved value differs, so raising this number forces a refresh.
	/// </summary>
	private static int ADS_VERSION = 2;
	private static string ADS_URL = "https://ads.example/mobile-apps/getAds2.php";
	/// <summary>
	/// Fallback store links. OpenPlayStore picks one by button index, and failed image downloads
	/// pick one with index modulo the array length.
	/// </summary>
	public static string[] DEFAULT_URLS = new string[] {
		"https://play.google.com/store/apps/details?id=com.example.gameone",
		"https://play.google.com/store/apps/details?id=com.example.gametwo",
		"https://play.google.com/store/apps/details?id=com.example.gamethree"
	};

	/// <summary>
	/// JsonUtility needs Serializable to parse the server JSON. images[i] is the URL of an ad
	/// image, and urls[i] holds that ad's store links.
	/// </summary>
	[Serializable]
	public class OwnAdsRepository {
		public string[] images;
		public ImagesCollection[] urls;
	}

	[Serializable]
	public class ImagesCollection {
		public string[] urls;
	}

	public delegate void OnVideoFailed();

	public static AdsController Instance {
		get {
			return _instance;
		}
	}

	/// <summary>
	/// The first instance to wake becomes _instance. A later copy, such as one from a reloaded
	/// scene, destroys its own game object.
	/// </summary>
	void Awake () {
		if (_instance != null && _instance != this) {
			Destroy(gameObject);
		} else {
			_instance = this;
		}
	}

	IEnumerator TestFyber () {
		yield return new WaitForSeconds(15f);
		IntegrationAnalyzer.ShowTestSuite();
	}

	void Start () {
		DontDestroyOnLoad(gameObject.transform);
		if (adsEnabled) {
			Fyber.With(appId).WithSecurityToken(securityToken).Start();
			long lastRequest = getLastAdsRequest();
			long now = DateTime.Now.Ticks;
			// Ticks are 100 ns units. Dividing by 10000 gives milliseconds, and the later
			// divisions give seconds, minutes and hours. For example, 8.64e11 ticks becomes
			// 86,400,000 ms, then 86,400 s, 1,440 min and 24 h. A stored "0" (never fetched)
			// always gives far more than 24.
			long hoursElapsed = (now - lastRequest) / 10000L / 1000L / 60L / 60L;
			if (hoursElapsed >= 24L || PlayerPrefs.GetInt("ADS_VERSION", 0) != ADS_VERSION) {
				StartCoroutine(requestAdsList());
			}
		}
		// These handlers are registered even when adsEnabled is false.
		FirebaseMessaging.TokenReceived += OnTokenReceived;
		FirebaseMessaging.MessageReceived += OnMessageReceived;
	}

	public IEnumerator requestAdsList () {
		// The language is "es" only when the system language is Spanish, and "en" for any other
		// language.
		string url = ADS_URL + "?lang=" + (Application.systemLanguage == SystemLanguage.Spanish ? "es" : "en") + "&app=" + Application.identifier;
		url += "&so=android";
		WWW request = new WWW(url);
		yield return request;
		if (string.IsNullOrEmpty(request.error)) {
			// The version is saved whenever the request succeeds, even if the JSON then fails to
			// parse. The timestamp below is only set after a parse that throws no exception.
			PlayerPrefs.SetInt("ADS_VERSION", ADS_VERSION);
			string json = Regex.Unescape(request.text);
			try {
				adsRepository = JsonUtility.FromJson<OwnAdsRepository>(json);
				setLastAdsRequest();
			} catch {
				adsRepository = null;
			}
			if (adsRepository != null) {
				// Old files and keys are removed before the new count is saved. The count equals
				// images.Length even if some downloads fail later.
				clearCachedAds();
				int numAds = adsRepository.images.Length;
				setNumAds(numAds);
				// Images download one after another. Each yield waits for its download before the
				// next one starts.
				for (int i = 0; i < numAds; i++) {
					WWW imgRequest = new WWW(adsRepository.images[i]);
					yield return imgRequest;
					if (string.IsNullOrEmpty(imgRequest.error)) {
						if (saveImage(i, imgRequest.texture)) {
							// The ad's store links are stored under "url{i}_0" to "url{i}_2",
							// which getUrls reads back. When the image fails, only "url{i}" gets a
							// default link, and getNextAd will skip that ad because it has no
							// image file.
							saveUrls(i, adsRepository.urls[i]);
						} else {
							saveUrl(i, DEFAULT_URLS[i % DEFAULT_URLS.Length]);
						}
					} else {
						saveUrl(i, DEFAULT_URLS[i % DEFAULT_URLS.Length]);
					}
				}
			}
		} else {
			adsRepository = null;
		}
	}

	/// <summary>
	/// The argument i chooses one of the three links (0 to 2). The current own ad's stored links
	/// are used only when ads are cached and currentAd points to a valid ad. Otherwise
	/// DEFAULT_URLS[i] is used.
	/// </summary>
	public void OpenPlayStore (int i) {
		string url;
		int numAds = getNumAds();
		if (numAds > 0) {
			if (currentAd < numAds && currentAd != -1) {
				url = getUrls(currentAd).urls[i];
			} else {
				url = DEFAULT_URLS[i];
			}
		} else {
			url = DEFAULT_URLS[i];
		}
		Application.OpenURL(url);
	}

	public void getNextAd (RawImage image) {
		if (adsEnabled) {
			int numAds = getNumAds();
			if (numAds > 0) {
				// currentAd cycles through the cached ads: with 3 ads it goes from -1 to 0, then
				// 1, 2 and back to 0. If the image file can't be read, currentAd is reset to -1
				// and the RawImage keeps its previous texture.
				currentAd = (currentAd + 1) % numAds;
				Texture2D texture = getImage(currentAd);
				if (texture != null) {
					image.texture = texture;
				} else {
					currentAd = -1;
				}
			} else {
				// With nothing cached, a fetch starts and the image stays as it is. It is still
				// enabled below.
				StartCoroutine(requestAdsList());
			}
			image.enabled = true;
		}
	}

	public void OnTokenReceived (object sender, TokenReceivedEventArgs token) {
		Debug.Log("Received Registration Token");
	}

	public void OnMessageReceived (object sender, MessageReceivedEventArgs e) {
		string url;
		// A link is opened only when the user opened the notification and its data holds a "url"
		// entry.
		if (e.Message.NotificationOpened && e.Message.Data.TryGetValue("url", out url)) {
			Application.OpenURL(url);
		}
	}

	/// <summary>
	/// Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled or destroyed copy
	/// from handling SDK callbacks.
	/// </summary>
	void OnEnable () {
		FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;
		FyberCallback.AdAvailable += OnAdAvailable;
		FyberCallback.AdNotAvailable += OnAdNotAvailable;
		FyberCallback.RequestFail += OnRequestFail;
		FyberCallback.AdStarted += OnAdStarted;
		FyberCallback.AdFinished += OnAdFinished;
	}

	void OnDisable () {
		FyberCallback.NativeError -= OnNativeExceptionReceivedFromSDK;
		FyberCallback.AdAvailable -= OnAdAvailable;
		FyberCallback.AdNotAvailable -= OnAdNotAvailable;
		FyberCallback.RequestFail -= OnRequestFail;
		FyberCallback.AdStarted -= OnAdStarted;
		FyberCallback.AdFinished -= OnAdFinished;
	}

	public void OnNativeExceptionReceivedFromSDK (string message) {
		Debug.Log("ERROR: " + message);
	}

	/// <summary>
	/// Banners and rewarded videos start as soon as they load. An interstitial is only stored, and
	/// checkAd or ShowInterstitialMultiplayer shows it later.
	/// </summary>
	void OnAdAvailable (Ad ad) {
		if (ad.AdFormat == AdFormat.BANNER) {
			bannerAd = ad as BannerAd;
			ad.Start();
		} else if (ad.AdFormat == AdFormat.INTERSTITIAL) {
			interstitialAd = ad;
			requestingInterstitial = false;
		} else if (ad.AdFormat == AdFormat.REWARDED_VIDEO) {
			ad.Start();
			requestingRewardedAd = false;
		}
	}

	/// <summary>
	/// For rewarded video, the caller's failure callback runs at most once and is then cleared.
	/// </summary>
	void OnAdNotAvailable (AdFormat adFormat) {
		if (adFormat == AdFormat.BANNER) {
			bannerAd = null;
		} else if (adFormat == AdFormat.INTERSTITIAL) {
			requestingInterstitial = false;
			interstitialAd = null;
			FirebaseAnalytics.LogEvent("ADS", "Action", "Interstitial FAILED");
		} else if (adFormat == AdFormat.REWARDED_VIDEO) {
			requestingRewardedAd = false;
			FirebaseAnalytics.LogEvent("ADS", "Action", "Rewarded Video FAILED");
			if (CallBackFunction != null) {
				CallBackFunction();
				CallBackFunction = null;
			}
		}
	}

	void OnRequestFail (RequestError error) {
		Debug.Log("OnRequestError: " + error.Description);
		// Only one pending flag is cleared per failure, checking the interstitial first. The
		// rewarded callback runs only if no interstitial was pending.
		if (requestingInterstitial) {
			requestingInterstitial = false;
		} else if (requestingRewardedAd) {
			requestingRewardedAd = false;
			if (CallBackFunction != null) {
				CallBackFunction();
				CallBackFunction = null;
			}
		}
		FirebaseAnalytics.LogEvent("ADS", new Parameter[] {
			new Parameter("Action", "Ad FAILED"),
			new Parameter("Label", error.Description)
		});
	}

	void OnAdStarted (Ad ad) {
		if (ad.AdFormat == AdFormat.BANNER) {
			// Banners stay visible only in the scene with build index 1.
			if (SceneManager.GetActiveScene().buildIndex != 1) {
				BannerAd banner = ad as BannerAd;
				banner.Hide();
			}
		} else if (ad.AdFormat == AdFormat.INTERSTITIAL) {
			FirebaseAnalytics.LogEvent("ADS", "Action", "Interstitial SHOWN");
		} else if (ad.AdFormat == AdFormat.REWARDED_VIDEO) {
			FirebaseAnalytics.LogEvent("ADS", "Action", "Rewarded Video SHOWN");
		}
	}

	void OnAdFinished (AdResult result) {
		// A reward is given only for a rewarded video that was fully watched and closed. It adds
		// one to LevelsOpen and clears last_play_timestamp.
		if (result.AdFormat == AdFormat.REWARDED_VIDEO && result.Status == AdStatus.OK && result.Message == "CLOSE_FINISHED") {
			int levelsOpen = PlayerPrefs.GetInt("LevelsOpen", 0);
			PlayerPrefs.SetString("last_play_timestamp", string.Empty);
			PlayerPrefs.SetInt("LevelsOpen", levelsOpen + 1);
			FirebaseAnalytics.LogEvent("ADS", "Action", "Rewarded Video COMPLETED");
			if (SceneManager.GetActiveScene().buildIndex == 1) {
				SceneManager.LoadScene(1);
			} else {
				// This uses the old levelsOpen value. For example, 4 loads build index 6, which
				// CountDownTimer's numbering (build index - 1) treats as level 5.
				SceneManager.LoadScene(levelsOpen + 2);
			}
		}
	}

	public void checkAd () {
		if (adsEnabled) {
			if (retries == MAX_PLAYS - 1 || levels == MAX_PLAYS - 1) {
				RequestInterstitial();
			} else if (retries >= MAX_PLAYS || levels >= MAX_PLAYS) {
				// Showing an ad uses it up and resets both counters. If none has loaded yet,
				// another request is made and the counters stay as they are, so the next call
				// tries again.
				if (interstitialAd != null) {
					interstitialAd.Start();
					interstitialAd = null;
					levels = 0;
					retries = 0;
				} else {
					RequestInterstitial();
				}
			}
		}
	}

	/// <summary>
	/// A new banner arrives later through OnAdAvailable, which starts it.
	/// </summary>
	public void RequestAndShowBanner () {
		if (adsEnabled) {
			if (bannerAd != null) {
				bannerAd.Show();
			} else {
				BannerRequester.Create().Request();
			}
		}
	}

	public void HideBannerAndDestroy () {
		if (bannerAd != null) {
			bannerAd.Destroy();
			bannerAd = null;
		}
	}

	public void RequestInterstitialMultiplayer () {
		if (adsEnabled && !requestingInterstitial) {
			FirebaseAnalytics.LogEvent("ADS", "Action", "Interstitial REQUESTED (Multiplayer)");
			RequestInterstitial();
		}
	}

	public void ShowInterstitialMultiplayer () {
		if (adsEnabled) {
			if (interstitialAd != null) {
				FirebaseAnalytics.LogEvent("ADS", "Action", "Interstitial SHOWN (Multiplayer)");
				interstitialAd.Start();
				interstitialAd = null;
				levels = 0;
				retries = 0;
			} else {
				FirebaseAnalytics.LogEvent("ADS", "Action", "Interstitial NOT AVAILABLE (Multiplayer)");
				RequestInterstitial();
			}
		}
	}

	/// <summary>
	/// The callback only runs on failure paths, and each call replaces the previous one. This
	/// method doesn't check adsEnabled.
	/// </summary>
	public void showRewardedVideo (OnVideoFailed NewCallBackFunction) {
		CallBackFunction = NewCallBackFunction;
		requestingRewardedAd = true;
		RequestRewardBasedVideo();
	}

	void RequestBanner () {
		BannerRequester.Create().Request();
	}

	/// <summary>
	/// The requestingInterstitial flag keeps requests from overlapping. OnAdAvailable,
	/// OnAdNotAvailable and OnRequestFail clear it.
	/// </summary>
	void RequestInterstitial () {
		if (!requestingInterstitial) {
			requestingInterstitial = true;
			InterstitialRequester.Create().Request();
		}
	}

	void RequestRewardBasedVideo () {
		RewardedVideoRequester.Create().NotifyUserOnCompletion(false).Request();
	}

	IEnumerator RequestInterstitialAfterFail () {
		yield return new WaitForSeconds(60f);
		RequestInterstitial();
	}

	void clearCachedAds () {
		// The old num_ads count decides which "url{i}" keys and image files are removed.
		int numAds = getNumAds();
		for (int i = 0; i < numAds; i++) {
			PlayerPrefs.DeleteKey("url" + i);
			deleteImage(i);
		}
		setNumAds(0);
	}

	void setNumAds (int num) {
		PlayerPrefs.SetInt("num_ads", num);
	}

	int getNumAds () {
		return PlayerPrefs.GetInt("num_ads");
	}

	void saveUrl (int id, string url) {
		PlayerPrefs.SetString("url" + id, url);
	}

	string getUrl (int id) {
		return PlayerPrefs.GetString("url" + id);
	}

	void saveUrls (int id, ImagesCollection urls) {
		// Links are stored only when exactly three are given. Otherwise nothing is written for
		// that ad.
		if (urls.urls.Length == 3) {
			for (int i = 0; i <= 2; i++) {
				PlayerPrefs.SetString("url" + id + "_" + i, urls.urls[i]);
			}
		}
	}

	ImagesCollection getUrls (int id) {
		ImagesCollection collection = new ImagesCollection();
		collection.urls = new string[3];
		for (int i = 0; i <= 2; i++) {
			collection.urls[i] = PlayerPrefs.GetString("url" + id + "_" + i);
		}
		return collection;
	}

	/// <summary>
	/// Returns false on any exception while encoding or writing, so the caller saves a default link
	/// instead.
	/// </summary>
	bool saveImage (int id, Texture2D image) {
		try {
			byte[] bytes = image.EncodeToPNG();
			File.WriteAllBytes(Application.temporaryCachePath + "/img" + id, bytes);
		} catch {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns null when the file is missing or can't be read.
	/// </summary>
	Texture2D getImage (int id) {
		Texture2D texture = null;
		try {
			byte[] bytes = File.ReadAllBytes(Application.temporaryCachePath + "/img" + id);
			texture = new Texture2D(adWidth, adHeight);
			texture.LoadImage(bytes);
		} catch {
			return null;
		}
		return texture;
	}

	void deleteImage (int id) {
		if (File.Exists(Application.temporaryCachePath + "/img" + id)) {
			File.Delete(Application.temporaryCachePath + "/img" + id);
		}
	}

	void setLastAdsRequest () {
		PlayerPrefs.SetString("last_ad_request", DateTime.Now.Ticks.ToString());
	}

	long getLastAdsRequest () {
		// The default "0" makes a first run always count as overdue.
		return Convert.ToInt64(PlayerPrefs.GetString("last_ad_request", "0"));
	}
}
