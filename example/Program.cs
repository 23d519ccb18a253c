// The start: plays the host's part. It runs the ads server replacement on loopback, builds in code the
// objects that the scenes would hold, starts at build index 0, loads the menu, shows an in-house ad,
// then loads level 1 and runs frames until the countdown times out.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scenes: 0 the splash with the persistent managers, 1 the menu, 2 level 1.
/// </summary>
public static class Scenes {
	/// <summary>
	/// Called back through Engine.BuildScene by each SceneManager.LoadScene while the engine holds
	/// back Awake and OnEnable, so every field set here is in place before any script wakes. Index
	/// 0 gives the splash, 1 the menu, and any other index builds level 1.
	/// </summary>
	public static string Build (int buildIndex) {
		if (buildIndex == 0) {
			AdsController ads = new GameObject("AdsController").AddComponent<AdsController>();
			ads.appId = "app-id";
			ads.securityToken = "security-token";
			new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();
			new GameObject("CountDownObject").AddComponent<CountDownObject>();
			new GameObject("MultiplayerManager").AddComponent<MultiplayerManager>();
			return "Splash";
		}
		if (buildIndex == 1) {
			new GameObject("BannerController").AddComponent<BannerController>();
			// The image component starts disabled, but its object stays active, so Main can still
			// reach it with GameObject.Find, which skips only inactive objects.
			new GameObject("InHouseAd").AddComponent<RawImage>().enabled = false;
			return "Menu";
		}
		new GameObject("isCountDown");
		GameObject timeOutPanel = new GameObject("TimeOutPanel");
		// Left inactive so that GameObject.Find cannot see it; Main's frame loop ends once the
		// panel becomes active.
		timeOutPanel.SetActive(false);
		GameObject timer = new GameObject("CountDownTimer");
		timer.AddComponent<CountDownTimer>().timeOutPanel = timeOutPanel;
		Child(timer, "TimerText").AddComponent<Text>();

		DrawingManager drawing = new GameObject("DrawingManager").AddComponent<DrawingManager>();
		// These act as the inspector values. DrawingManager's Awake runs only after this build
		// returns, and it replaces them only where PlayerPrefs holds a saved value.
		drawing.colorStart = drawing.colorEnd = new Color(0f, 0f, 0f);
		drawing.widthStart = drawing.widthEnd = 0.2f;
		GameObject pausePanel = new GameObject("PausePanel");
		// While the panel is inactive, the scripts under it (the width slider and the swatches)
		// get no Awake or OnEnable; they wake when the panel is shown.
		pausePanel.SetActive(false);
		new GameObject("PauseButton").AddComponent<ColorPanel>().panel = pausePanel;
		GameObject line = Child(pausePanel, "LinePreview");
		line.AddComponent<Image>();
		GameObject slider = Child(pausePanel, "WidthSlider");
		ChangeLineWidth width = slider.AddComponent<ChangeLineWidth>();
		width.line = line;
		width.slider = slider.AddComponent<Slider>();
		Color[] colors = { new Color(0f, 0f, 0f), new Color(1f, 0f, 0f), new Color(0f, 0.5f, 1f) };
		for (int i = 0; i < colors.Length; i++) {
			GameObject background = Child(pausePanel, "SwatchBackground" + i);
			background.tag = "ColorsSelectedBackground";
			background.AddComponent<Image>().enabled = false;
			GameObject swatch = Child(background, "Swatch" + i);
			swatch.AddComponent<Image>().color = colors[i];
			ColorChange change = swatch.AddComponent<ColorChange>();
			change.panel = pausePanel;
			change.line = line;
		}

		AlwaysSpin spinner = new GameObject("Spinner").AddComponent<AlwaysSpin>();
		spinner.animationTime = 1f;
		new GameObject("Patrol").AddComponent<BounceHorizontal>();
		GameObject flipper = new GameObject("GravityFlipper");
		flipper.AddComponent<Rigidbody2D>();
		flipper.AddComponent<SpriteRenderer>();
		flipper.AddComponent<ChangeGravity>();
		new GameObject("Door").AddComponent<CloseDoor>().finalYScale = 0.1f;
		Bounce bouncer = new GameObject("Bouncer").AddComponent<Bounce>();
		bouncer.magnitude = 8f;
		bouncer.clip = new AudioClip { length = 0.5f };
		new GameObject("ColourGate").AddComponent<BallTransformGravity>().toBlue = true;
		GameObject ball = new GameObject("TheBall");
		ball.tag = "Ball";
		ball.AddComponent<Rigidbody2D>();
		ball.AddComponent<Animator>();
		ball.AddComponent<Collider2D>();
		return "Level1";
	}

	static GameObject Child (GameObject parent, string name) {
		GameObject child = new GameObject(name);
		// Setting parent asks the engine to refresh, which does nothing while a scene is being
		// built.
		child.transform.parent = parent.transform;
		return child;
	}
}

public static class Program {
	static void Main () {
		AdsServer server = new AdsServer();
		// The value splits at its first '=', so any WWW address that begins with the ads host goes
		// to the local server with the rest kept. For example, the ads host followed by
		// getAds2.php and a query becomes the server address followed by getAds2.php and the same
		// query.
		Environment.SetEnvironmentVariable("WWW_REDIRECT", "https://ads.example/=" + server.address);
		// Must be set before the first LoadScene, which calls it to build the objects.
		Engine.BuildScene = Scenes.Build;
		SceneManager.LoadScene(0);
		// One second of frames. Start runs in the first of them, and MultiplayerManager marks
		// itself kept only from Start, so loading the menu without these frames would destroy it.
		Run(60);
		SceneManager.LoadScene(1);
		RawImage inHouseAd = GameObject.Find("InHouseAd").GetComponent<RawImage>();
		AdsController.Instance.getNextAd(inHouseAd);
		Console.WriteLine("In-house ad shown: " + inHouseAd.texture.width + "x" + inHouseAd.texture.height);
		AdsController.Instance.OpenPlayStore(0);
		Run(60);
		SceneManager.LoadScene(2);
		string shown = null;
		// Steps one frame at a time until the panel is active, printing the timer text only when
		// it changes.
		while (GameObject.Find("TimeOutPanel") == null) {
			Run(1);
			string text = GameObject.Find("TimerText").GetComponent<Text>().text;
			if (text != shown) {
				Console.WriteLine("Timer " + text);
				shown = text;
			}
		}
		Console.WriteLine("Time out: the panel shows and time is frozen at scale " + Time.timeScale);
	}

	/// <summary>Runs frames at 60 fps.</summary>
	static void Run (int frames) {
		for (int i = 0; i < frames; i++) {
			// Each frame is 1/60 s of real time. RunFrame scales it by Time.timeScale, so at scale
			// 0 frames still run but scaled time stands still.
			Engine.RunFrame(1f / 60f);
		}
	}
}
