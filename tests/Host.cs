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
	/// <summary>Starts afresh at build index 0, then loads the given scene.</summary>
	public static void Start (int buildIndex) {
		Engine.Reset();
		Engine.BuildScene = Scenes.Build;
		SceneManager.LoadScene(0);
		Run(0.1f);
		if (buildIndex != 0) {
			SceneManager.LoadScene(buildIndex);
		}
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
