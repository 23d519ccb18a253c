/*
 * Drives the ad controller through Host, which resets the engine, points the fixed ads address at
 * a local server and runs 20 ms frames. Each test then checks the effects through the captured
 * console log, saved PlayerPrefs, cached files and scene objects. The in-house tests steer the
 * list address with Redirect before a start or restart. The interstitial and video tests set
 * AdsController's static counters and Fyber's flags before each call, because those values decide
 * the outcome.
 */
using System;
using System.IO;
using Firebase.Messaging;
using FyberPlugin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// In-house ads, network ads, push links and screen analytics.
/// </summary>
public class AdsTests {
	[Fact]
	public void AdsListIsFetchedAndCachedOncePerDayOrVersion () {
		// The start at index 0 runs 0.1 s of frames. That is enough for the list request, which
		// carries lang, app and platform parameters, and for the second ad's image to reach the
		// cache.
		string log = Host.Log(() => Host.Start(0));
		Assert.Contains("GET /getAds2.php?lang=", log);
		Assert.Contains("&app=com.example.game&so=android", log);
		Assert.Equal(2, PlayerPrefs.GetInt("num_ads"));
		Assert.True(File.Exists(Application.temporaryCachePath + "/img1"));
		Assert.Equal("https://example.com/ad1/link2", PlayerPrefs.GetString("url1_2"));
		// A restart keeps PlayerPrefs and the cache, so the list is not requested again. After
		// ADS_VERSION is set to 1, the next restart fetches it anew.
		Assert.DoesNotContain("getAds2", Host.Log(Host.Restart));
		PlayerPrefs.SetInt("ADS_VERSION", 1);
		Assert.Contains("getAds2", Host.Log(Host.Restart));
	}

	[Fact]
	public void BadListKeepsNothingAndIsFetchedAgainAtNextStart () {
		// With the list pointed at ad0.txt, num_ads stays 0. A restart against the server root
		// then saves 2, so the failed fetch left nothing that stopped the next one.
		Host.Start(0, Host.server.address + "ads/ad0.txt?");
		Assert.Equal(0, PlayerPrefs.GetInt("num_ads"));
		Host.Redirect(Host.server.address);
		Host.Restart();
		Assert.Equal(2, PlayerPrefs.GetInt("num_ads"));
	}

	[Fact]
	public void InHouseAdsShowInTurnAndOpenTheirLinks () {
		// With the list missing, slot 2 opens its DEFAULT_URLS entry. After the redirect, one
		// getNextAd call and 0.1 s of frames leave two ads saved.
		Host.Start(1, Host.server.address + "ads/missing?");
		AdsController ads = AdsController.Instance;
		Assert.Contains("OpenURL " + AdsController.DEFAULT_URLS[2], Host.Log(() => ads.OpenPlayStore(2)));
		RawImage image = Host.Find<RawImage>("InHouseAd");
		Host.Redirect(Host.server.address);
		ads.getNextAd(image);
		Host.Run(0.1f);
		Assert.Equal(2, PlayerPrefs.GetInt("num_ads"));
		// Later calls alternate between the two ads. The first shows ad 0 with texture width 1055
		// and opens its link 2, the next opens ad 1's link 0, and the one after returns to ad 0,
		// so the index wraps after the last ad.
		ads.getNextAd(image);
		Assert.Equal(1055, image.texture.width);
		Assert.True(image.enabled);
		Assert.Contains("OpenURL https://example.com/ad0/link2", Host.Log(() => ads.OpenPlayStore(2)));
		ads.getNextAd(image);
		Assert.Contains("OpenURL https://example.com/ad1/link0", Host.Log(() => ads.OpenPlayStore(0)));
		ads.getNextAd(image);
		Assert.Contains("OpenURL https://example.com/ad0/link0", Host.Log(() => ads.OpenPlayStore(0)));
	}

	[Fact]
	public void FailedImageFallsBackToDefaultLink () {
		// Ad 0 has a valid image and ad 1 an unreadable one, each with three link lines. Slot 2 of
		// ad 0 opens its third line, c. Slot 1 of ad 1 opens DEFAULT_URLS[1] rather than e,
		// because its image failed.
		string folder = Directory.CreateTempSubdirectory().FullName;
		File.Copy(AppContext.BaseDirectory + "ads/ad0.png", folder + "/ad0.png");
		File.WriteAllText(folder + "/ad1.png", "not a picture");
		File.WriteAllText(folder + "/ad0.txt", "a\nb\nc\n");
		File.WriteAllText(folder + "/ad1.txt", "d\ne\nf\n");
		Host.Start(1, new AdsServer(folder).address);
		AdsController ads = AdsController.Instance;
		RawImage image = Host.Find<RawImage>("InHouseAd");
		ads.getNextAd(image);
		Assert.Contains("OpenURL c", Host.Log(() => ads.OpenPlayStore(2)));
		ads.getNextAd(image);
		Assert.Contains("OpenURL " + AdsController.DEFAULT_URLS[1], Host.Log(() => ads.OpenPlayStore(1)));
	}

	[Fact]
	public void InterstitialIsPreloadedThenShownEveryFewPlays () {
		// With levels at 2, checkAd only loads an interstitial. At 3 it shows it and resets levels
		// to 0. With no fill and retries at 3, retries stays 3. The next call shows nothing, and
		// the one after shows and zeroes retries.
		Host.Start(2);
		AdsController ads = AdsController.Instance;
		AdsController.retries = 0;
		AdsController.levels = 2;
		ads.checkAd();
		Assert.NotNull(ads.interstitialAd);
		AdsController.levels = 3;
		Assert.Contains("INTERSTITIAL shown", Host.Log(ads.checkAd));
		Assert.Equal(0, AdsController.levels);
		Fyber.noFill = true;
		AdsController.retries = 3;
		Assert.Contains("no INTERSTITIAL ad", Host.Log(ads.checkAd));
		Fyber.noFill = false;
		Assert.Equal(3, AdsController.retries);
		Assert.DoesNotContain("shown", Host.Log(ads.checkAd));
		Assert.Contains("INTERSTITIAL shown", Host.Log(ads.checkAd));
		Assert.Equal(0, AdsController.retries);
	}

	[Fact]
	public void MultiplayerInterstitialIsShownOrRequestedAgain () {
		// A request logs availability, and the first show uses it up. A second show with nothing
		// loaded logs NOT AVAILABLE and requests again within the same call.
		Host.Start(2);
		AdsController ads = AdsController.Instance;
		Assert.Contains("INTERSTITIAL ad available", Host.Log(ads.RequestInterstitialMultiplayer));
		Assert.Contains("Interstitial SHOWN (Multiplayer)", Host.Log(ads.ShowInterstitialMultiplayer));
		string log = Host.Log(ads.ShowInterstitialMultiplayer);
		Assert.Contains("Interstitial NOT AVAILABLE (Multiplayer)", log);
		Assert.Contains("INTERSTITIAL ad available", log);
	}

	[Fact]
	public void MenuBannerShowsGoesOnPauseAndComesBack () {
		// After one frame on the menu the banner is shown. Pausing hides it and clears bannerAd,
		// and resuming creates and shows a new one. Loading scene 2 clears it, and a banner
		// requested there is created but not shown.
		Host.Start(1);
		Host.Run(0.02f);
		AdsController ads = AdsController.Instance;
		BannerAd banner = ads.bannerAd;
		Assert.True(banner.shown);
		GameObject.Find("BannerController").SendMessage("OnApplicationPause", true);
		Assert.False(banner.shown);
		Assert.Null(ads.bannerAd);
		GameObject.Find("BannerController").SendMessage("OnApplicationPause", false);
		Assert.True(ads.bannerAd.shown);
		SceneManager.LoadScene(2);
		Assert.Null(ads.bannerAd);
		ads.RequestAndShowBanner();
		Assert.False(ads.bannerAd.shown);
	}

	[Fact]
	public void WatchedVideoOpensTheNextLevel () {
		// From scene 1 with 4 levels open, a finished video raises LevelsOpen to 5, removes
		// InHouseAd and keeps scene 1. From scene 3 it loads scene 7. After a video closed early,
		// LevelsOpen is 6 and the scene is still 7. None of the three calls the failure callback.
		Host.Start(1);
		PlayerPrefs.SetInt("LevelsOpen", 4);
		GameObject menu = GameObject.Find("InHouseAd");
		int failures = 0;
		AdsController.Instance.showRewardedVideo(() => failures++);
		Assert.Equal(5, PlayerPrefs.GetInt("LevelsOpen"));
		Assert.True(menu == null);
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		SceneManager.LoadScene(3);
		AdsController.Instance.showRewardedVideo(() => failures++);
		Assert.Equal(7, SceneManager.GetActiveScene().buildIndex);
		Fyber.closedEarly = true;
		AdsController.Instance.showRewardedVideo(() => failures++);
		Assert.Equal(6, PlayerPrefs.GetInt("LevelsOpen"));
		Assert.Equal(7, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal(0, failures);
	}

	[Fact]
	public void VideoFailureCallsBackOnce () {
		int failures = 0;
		// With no frames run before the call, the video fails once. A no-fill at index 1 fails
		// once more. A new requester's Request afterwards does not invoke the earlier callbacks.
		Host.Start(0, seconds: 0f);
		AdsController.Instance.showRewardedVideo(() => failures++);
		Assert.Equal(1, failures);
		Host.Start(1);
		Fyber.noFill = true;
		AdsController.Instance.showRewardedVideo(() => failures++);
		Assert.Equal(2, failures);
		RewardedVideoRequester.Create().Request();
		Assert.Equal(2, failures);
	}

	[Fact]
	public void TappedNotificationOpensItsAddress () {
		// The url in the data is opened only when the message is marked as opened. The same
		// message delivered unopened logs no OpenURL.
		Host.Start(1);
		FirebaseMessage message = new FirebaseMessage();
		message.Data["url"] = "https://example.com/news";
		Assert.DoesNotContain("OpenURL", Host.Log(() => FirebaseMessaging.Deliver(message)));
		message.NotificationOpened = true;
		Assert.Contains("OpenURL https://example.com/news", Host.Log(() => FirebaseMessaging.Deliver(message)));
	}

	[Fact]
	public void ScreensAreLoggedByOneAnalyticsManager () {
		// Starting at index 2 passes through scene 0, so both the Splash and Level1 screens are
		// logged. A later load of scene 0 with 0.1 s of frames logs no screen at all.
		string log = Host.Log(() => Host.Start(2));
		Assert.Contains("Screen Name=Splash", log);
		Assert.Contains("Screen Name=Level1", log);
		log = Host.Log(() => {
			SceneManager.LoadScene(0);
			Host.Run(0.1f);
		});
		Assert.DoesNotContain("Screen", log);
	}
}
