using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The host's own scene, driven by frames and input as the host drives it.</summary>
static class Scene
{
	/// <summary>Loads the scene on empty PlayerPrefs, or on those that saved sets first.</summary>
	public static GameController Load(Action saved = null)
	{
		PlayerPrefs.DeleteAll();
		TJApp.channel = "";
		saved?.Invoke();
		GameHost.Load();
		return GameController.Instance;
	}

	public static string Run(params string[] commands) => commands.Aggregate("", (screen, command) => GameHost.Execute(command));

	public static PlayerController Player => GameController.Instance.playerController;

	/// <summary>Runs frames until the condition holds, for at most the seconds given.</summary>
	public static bool Until(Func<bool> condition, float seconds)
	{
		for (float t = 0; t < seconds && !condition(); t += GameHost.FrameTime)
		{
			PlayerLoop.RunFrame(GameHost.FrameTime);
		}
		return condition();
	}

	/// <summary>A glide off to the left, down into the sea.</summary>
	public static void CrashIntoSea() => Crash("move 1000", "move 400");

	/// <summary>A glide off to the right, down onto the beach.</summary>
	public static void CrashOnBeach() => Crash("move 100", "move 600");

	static void Crash(string takeOff, string steer)
	{
		Run("press 540", takeOff, steer, "release");
		Assert.True(Until(() => GameController.gameState != GameController.GameState.GAME, 10));
	}

	/// <summary>What the game wrote to the log while the action ran.</summary>
	public static string Log(Action action)
	{
		var screenLog = Console.Error;
		var log = new StringWriter();
		Console.SetError(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetError(screenLog);
		}
		return log.ToString();
	}

	public static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.Equal(expected.x, actual.x, 2);
		Assert.Equal(expected.y, actual.y, 2);
		Assert.Equal(expected.z, actual.z, 2);
	}
}
