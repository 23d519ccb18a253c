using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static: the tests run one at a time, each from a fresh start.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host's part as the example does: its scenes, frames of 20 ms.
/// </summary>
static class Host {
	public static AdsServer server = new AdsServer();

	/// <summary>
	/// Starts afresh at build index 0, with ads from the given address or the server, runs its
	/// frames, then loads the given scene.
	/// </summary>
	public static void Start (int buildIndex, string adsAddress = null, float seconds = 0.1f) {
		Redirect(adsAddress ?? server.address);
		Engine.Reset();
		Engine.BuildScene = Scenes.Build;
		SceneManager.LoadScene(0);
		Run(seconds);
		if (buildIndex != 0) {
			SceneManager.LoadScene(buildIndex);
		}
	}

	/// <summary>Starts the ads again as the program's next start would, keeping what was saved.</summary>
	public static void Restart () {
		UnityEngine.Object.Destroy(GameObject.Find("AdsController"));
		SceneManager.LoadScene(0);
		Run(0.1f);
	}

	/// <summary>Points the fixed ads address at the given one.</summary>
	public static void Redirect (string address) {
		Environment.SetEnvironmentVariable("WWW_REDIRECT", "https://ads.example/mobile-apps/=" + address);
	}

	public static void Run (float seconds) {
		for (int i = 0; i < Math.Round(seconds / 0.02f); i++) {
			Engine.RunFrame(0.02f);
		}
	}

	public static T Find<T> (string name) {
		return GameObject.Find(name).GetComponent<T>();
	}

	/// <summary>What the scripts and stand-ins log while the action runs.</summary>
	public static string Log (Action action) {
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try {
			action();
		} finally {
			Console.SetOut(console);
		}
		return log.ToString();
	}
}
