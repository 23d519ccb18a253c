/*
 * Checks the behaviours of the level scene at build index 2 by running whole 20 ms frames through
 * Host.Run and then reading transforms, physics values, UI text and saved settings. Timings follow
 * from frame counts, because Host.Run rounds the seconds to a number of 0.02 s frames. The
 * settings tests load scene 2 again to show that values chosen in one load are applied in the
 * next. The pause test clears the single-player flag to show that opening the panel then leaves
 * time running.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The level objects, the countdown, and the settings and pause panels of level 1.
/// </summary>
public class LevelTests {
	[Fact]
	public void SpinnerTurnsWithOneFlagAndTweensItsSpeed () {
		// 25 frames bring z to 310, which is 50 degrees back from 0, or 100 degrees per second.
		// Setting leftSpin holds it still. Clearing rightSpin turns it 20 degrees forward in 10
		// frames, so it turns only while one flag is set. startSpin raises speed to 600 within 1.2
		// s, and stopSpin brings it back to 0.
		Host.Start(2);
		AlwaysSpin spinner = Host.Find<AlwaysSpin>("Spinner");
		Host.Run(0.5f);
		Assert.Equal(310f, spinner.transform.eulerAngles.z, 2);
		spinner.leftSpin = true;
		Host.Run(0.2f);
		Assert.Equal(310f, spinner.transform.eulerAngles.z, 2);
		spinner.rightSpin = false;
		Host.Run(0.2f);
		Assert.Equal(330f, spinner.transform.eulerAngles.z, 2);
		spinner.startSpin = true;
		Host.Run(1.2f);
		Assert.Equal(600f, spinner.speed);
		spinner.stopSpin = true;
		Host.Run(1.2f);
		Assert.Equal(0f, spinner.speed);
	}

	[Fact]
	public void SpinnerStopHaltsUprightOrFlipped () {
		// From 194 degrees a stop settles within 15 frames at about 180, the nearer of upright and
		// flipped. Another second of frames leaves the angle exactly unchanged.
		Host.Start(2);
		AlwaysSpin spinner = Host.Find<AlwaysSpin>("Spinner");
		spinner.transform.Rotate(new Vector3(0f, 0f, 194f));
		spinner.stopSpin = true;
		Host.Run(0.3f);
		float z = spinner.transform.eulerAngles.z;
		Assert.Equal(0f, spinner.speed);
		Assert.InRange(z, 179f, 181f);
		Host.Run(1f);
		Assert.Equal(z, spinner.transform.eulerAngles.z);
	}

	[Fact]
	public void ColourGateTurnsOnlyTheBall () {
		// A trigger from an object other than the ball sets no animator state. The ball gets
		// ToBlueBall, or ToRedBall once toBlue is cleared.
		Host.Start(2);
		GameObject gate = GameObject.Find("ColourGate");
		GameObject other = new GameObject("OtherBall");
		other.AddComponent<Animator>();
		gate.SendMessage("OnTriggerEnter2D", other.AddComponent<Collider2D>());
		Assert.Null(other.GetComponent<Animator>().state);
		GameObject ball = GameObject.Find("TheBall");
		gate.SendMessage("OnTriggerEnter2D", ball.GetComponent<Collider2D>());
		Assert.Equal("ToBlueBall", ball.GetComponent<Animator>().state);
		gate.GetComponent<BallTransformGravity>().toBlue = false;
		gate.SendMessage("OnTriggerEnter2D", ball.GetComponent<Collider2D>());
		Assert.Equal("ToRedBall", ball.GetComponent<Animator>().state);
	}

	[Fact]
	public void BouncerPushesBallsAlongItsUpWithAOneOffSound () {
		// Turning 90 degrees about z points the bouncer's up along −x, so the ball's velocity
		// becomes (−8, 0). Hitting a wall creates no TempAudio. The ball's hit creates one that
		// plays and is gone within 0.6 s.
		Host.Start(2);
		GameObject bouncer = GameObject.Find("Bouncer");
		bouncer.transform.Rotate(new Vector3(0f, 0f, 90f));
		GameObject wall = new GameObject("Wall");
		bouncer.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = wall });
		Assert.Null(GameObject.Find("TempAudio"));
		GameObject ball = GameObject.Find("TheBall");
		bouncer.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = ball });
		Vector2 velocity = ball.GetComponent<Rigidbody2D>().velocity;
		Assert.Equal(-8f, velocity.x, 3);
		Assert.Equal(0f, velocity.y, 3);
		Assert.True(Host.Find<AudioSource>("TempAudio").isPlaying);
		Host.Run(0.6f);
		Assert.Null(GameObject.Find("TempAudio"));
	}

	[Fact]
	public void PatrolTurnsAtItsBounds () {
		// Over 225 frames (4.5 s), x passes ±5 but stays within ±5.11, and the patrol ends moving
		// left. min and max start at 0, so the checks prove both bounds were reached.
		Host.Start(2);
		Transform patrol = GameObject.Find("Patrol").transform;
		float min = 0f;
		float max = 0f;
		for (int i = 0; i < 225; i++) {
			Host.Run(0.02f);
			min = Math.Min(min, patrol.localPosition.x);
			max = Math.Max(max, patrol.localPosition.x);
		}
		Assert.InRange(min, -5.11f, -5f);
		Assert.InRange(max, 5f, 5.11f);
		Assert.True(patrol.GetComponent<BounceHorizontal>().goingLeft);
	}

	[Fact]
	public void GravityFlipsEveryFourSeconds () {
		// After 0.2 s of frames, gravity is 1 and the sprite red. Four seconds later gravity is −1
		// and the colour (0, 0.75, 1). After four more, gravity is back at 1.
		Host.Start(2);
		Host.Run(0.1f);
		Rigidbody2D body = Host.Find<Rigidbody2D>("GravityFlipper");
		SpriteRenderer sprite = Host.Find<SpriteRenderer>("GravityFlipper");
		Assert.Equal(1f, body.gravityScale);
		Assert.True(sprite.color == new Color(1f, 0f, 0f));
		Host.Run(4f);
		Assert.Equal(-1f, body.gravityScale);
		Assert.True(sprite.color == new Color(0f, 0.75f, 1f));
		Host.Run(4f);
		Assert.Equal(1f, body.gravityScale);
	}

	[Fact]
	public void DoorClosesOverOneSecondKeepingItsWidth () {
		// The height goes linearly from 3 to 0.1 over one second, so after 0.5 s it is 3 − 2.9 ×
		// 0.5 = 1.55. At the end it is exactly 0.1, while x stays 2.
		Host.Start(2);
		GameObject door = GameObject.Find("Door");
		door.transform.localScale = new Vector3(2f, 3f, 1f);
		door.GetComponent<CloseDoor>().CloseTheDoor();
		Host.Run(0.5f);
		Assert.Equal(1.55f, door.transform.localScale.y, 3);
		Host.Run(0.6f);
		Assert.Equal(0.1f, door.transform.localScale.y);
		Assert.Equal(2f, door.transform.localScale.x);
	}

	[Fact]
	public void CountdownRunsOutToZeroAndFreezes () {
		// One frame in, the timer reads 00:10. After 9 more seconds it reads 00:01 with no panel.
		// Once it reaches 00:00, time scale drops to 0 and TimeOutPanel appears.
		Host.Start(2);
		Host.Run(0.02f);
		Text timer = Host.Find<Text>("TimerText");
		Assert.Equal("00:10", timer.text);
		Host.Run(9f);
		Assert.Equal("00:01", timer.text);
		Assert.Null(GameObject.Find("TimeOutPanel"));
		Host.Run(1f);
		Assert.Equal("00:00", timer.text);
		Assert.Equal(0f, Time.timeScale);
		Assert.NotNull(GameObject.Find("TimeOutPanel"));
	}

	[Fact]
	public void CountdownTimeComesFromTheLevelsRowAndIsDoubledOnce () {
		// Index 31 reads 01:30 from its row. With levelDoubleTime at 1, the next load of scene 2
		// shows 00:20, twice its 00:10. The load after that is back to 00:10, so the doubling is
		// used once.
		Host.Start(31);
		Host.Run(0.02f);
		Assert.Equal("01:30", Host.Find<Text>("TimerText").text);
		CountDownObject.levelDoubleTime = 1;
		SceneManager.LoadScene(2);
		Host.Run(0.02f);
		Assert.Equal("00:20", Host.Find<Text>("TimerText").text);
		SceneManager.LoadScene(2);
		Host.Run(0.02f);
		Assert.Equal("00:10", Host.Find<Text>("TimerText").text);
	}

	[Fact]
	public void CountdownStopsOnStopTimerAndHidesWithoutMarker () {
		// After StopTimer the text stays at 00:10 through 10 s and time scale stays 1. Without the
		// isCountDown object, the next frame removes CountDownTimer.
		Host.Start(2);
		Host.Run(0.5f);
		Host.Find<CountDownTimer>("CountDownTimer").StopTimer();
		Host.Run(10f);
		Assert.Equal("00:10", Host.Find<Text>("TimerText").text);
		Assert.Equal(1f, Time.timeScale);
		SceneManager.LoadScene(2);
		UnityEngine.Object.Destroy(GameObject.Find("isCountDown"));
		Host.Run(0.02f);
		Assert.Null(GameObject.Find("CountDownTimer"));
	}

	[Fact]
	public void LineWidthIsSetSavedAndBackOnTheNextStart () {
		// Slider value 1 gives both line ends width 0.367 and a preview height of 50. After a
		// reload the width, the slider position and the preview height are all restored.
		Host.Start(2);
		Host.Find<ColorPanel>("PauseButton").OpenPanel();
		Host.Run(0.02f);
		Host.Find<Slider>("WidthSlider").value = 1f;
		Host.Find<ChangeLineWidth>("WidthSlider").ValueChangeCheck();
		DrawingManager drawing = Host.Find<DrawingManager>("DrawingManager");
		Assert.Equal(0.367f, drawing.widthStart, 5);
		Assert.Equal(0.367f, drawing.widthEnd, 5);
		Assert.Equal(50f, Host.Find<RectTransform>("LinePreview").sizeDelta.y, 3);
		SceneManager.LoadScene(2);
		Assert.Equal(0.367f, Host.Find<DrawingManager>("DrawingManager").widthStart, 5);
		Host.Find<ColorPanel>("PauseButton").OpenPanel();
		Host.Run(0.02f);
		Assert.Equal(1f, Host.Find<Slider>("WidthSlider").value, 3);
		Assert.Equal(50f, Host.Find<RectTransform>("LinePreview").sizeDelta.y, 3);
	}

	[Fact]
	public void LineColourIsSetHighlightedSavedAndBackOnTheNextStart () {
		// Swatch 0 is highlighted at first. Swatch 1 makes both line ends and the preview red and
		// moves the highlight to it. A reload restores the colour and the highlight.
		Host.Start(2);
		Host.Find<ColorPanel>("PauseButton").OpenPanel();
		Host.Run(0.02f);
		Assert.True(Host.Find<Image>("SwatchBackground0").enabled);
		Host.Find<ColorChange>("Swatch1").ChangeColor();
		Color red = new Color(1f, 0f, 0f);
		DrawingManager drawing = Host.Find<DrawingManager>("DrawingManager");
		Assert.True(drawing.colorStart == red && drawing.colorEnd == red);
		Assert.True(Host.Find<Image>("LinePreview").color == red);
		Assert.False(Host.Find<Image>("SwatchBackground0").enabled);
		Assert.True(Host.Find<Image>("SwatchBackground1").enabled);
		SceneManager.LoadScene(2);
		Assert.True(Host.Find<DrawingManager>("DrawingManager").colorStart == red);
		Host.Find<ColorPanel>("PauseButton").OpenPanel();
		Host.Run(0.02f);
		Assert.False(Host.Find<Image>("SwatchBackground0").enabled);
		Assert.True(Host.Find<Image>("SwatchBackground1").enabled);
		Assert.True(Host.Find<Image>("LinePreview").color == red);
	}

	[Fact]
	public void PausePanelPausesOnlyInSinglePlayer () {
		// While the panel is open, 3 s of frames leave the timer at 00:10. Closing it restores
		// time scale 1. With single player cleared, opening it leaves time scale at 1.
		Host.Start(2);
		Host.Run(0.5f);
		ColorPanel pause = Host.Find<ColorPanel>("PauseButton");
		pause.OpenPanel();
		Assert.NotNull(GameObject.Find("PausePanel"));
		Host.Run(3f);
		Assert.Equal("00:10", Host.Find<Text>("TimerText").text);
		pause.ClosePanel();
		Assert.Null(GameObject.Find("PausePanel"));
		Assert.Equal(1f, Time.timeScale);
		MultiplayerManager.instance.isSinglePlayer = false;
		pause.OpenPanel();
		Assert.Equal(1f, Time.timeScale);
	}
}
