using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the Unity player's part: names the layers, loads the scene, runs frames of 1/30 s, turns
/// typed commands into input and tells what the screen shows.
/// </summary>
public static class GameHost
{
	public const float FrameTime = 1f / 30f;

	public static void Load()
	{
		LayerMask.names[8] = "Character";
		SceneManager.LoadScene(GameScene.Build);
		PlayerLoop.RunFrame(FrameTime);
	}

	static void Wait(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
		{
			PlayerLoop.RunFrame(FrameTime);
		}
	}

	/// <summary>Runs one command and returns the screen after it.</summary>
	public static string Execute(string line)
	{
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string argument = words.Length > 1 ? words[1].Trim() : "";
		switch (words.FirstOrDefault())
		{
			case "wait":
				Wait(float.Parse(argument, CultureInfo.InvariantCulture));
				break;
			case "click":
				var button = AllButtons().FirstOrDefault(b => ClickName(b) == argument);
				if (button == null)
				{
					return "no button " + argument + " can be pressed";
				}
				button.onClick.Invoke();
				PlayerLoop.RunFrame(FrameTime);
				break;
			case "press":
			case "move":
				Input.mousePosition = new Vector3(float.Parse(argument, CultureInfo.InvariantCulture), UnityEngine.Screen.height / 2, 0);
				Input.SetMouseButton(words[0] == "press" || Input.GetMouseButton(0));
				PlayerLoop.RunFrame(FrameTime);
				break;
			case "release":
				Input.SetMouseButton(false);
				PlayerLoop.RunFrame(FrameTime);
				break;
			case "key":
				var key = Enum.Parse<KeyCode>(argument, true);
				Input.SetKey(key, true);
				PlayerLoop.RunFrame(FrameTime);
				Input.SetKey(key, false);
				PlayerLoop.RunFrame(FrameTime);
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				return "unknown command: " + line;
		}
		return Screen();
	}

	/// <summary>The shown canvas with its texts, buttons and slider; the camera; the player.</summary>
	public static string Screen()
	{
		var game = GameController.Instance;
		var screen = new StringBuilder();
		foreach (var canvas in Canvases().Where(c => c.alpha > 0))
		{
			screen.AppendLine("== " + canvas.name + " ==");
			foreach (var text in Below<Text>(canvas.gameObject).Where(t => t.text != ""))
			{
				screen.AppendLine(text.name + ": " + text.text);
			}
			foreach (var slider in Below<Slider>(canvas.gameObject))
			{
				screen.AppendLine(slider.name + ": " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
			}
			screen.AppendLine("buttons: " + string.Join(", ", Below<Button>(canvas.gameObject).Select(ClickName)));
		}
		var player = game.playerController;
		screen.AppendLine($"camera: {CameraCtrl.Instance.cameraState}, field of view {Camera.main.fieldOfView:0}");
		screen.Append($"player: {player.animator2.stateName}, {game.followers[0].result.percent * 100:0}% done, rank {game.playerRank}");
		return screen.ToString();
	}

	/// <summary>A shop row's buttons go by row and state, as 2/Locked.</summary>
	static string ClickName(Button button)
	{
		var parent = button.transform.parent;
		return parent.GetComponent<ShopItemUpdataState>() != null ? parent.name + "/" + button.name : button.name;
	}

	/// <summary>The five canvases, in the order of GameController's states.</summary>
	static CanvasGroup[] Canvases()
	{
		var game = GameController.Instance;
		return new[] { game.MENU, game.GAME, game.LEVELCOMPLETE, game.GAMEOVER, game.GAMEREVIVE };
	}

	/// <summary>The buttons that can be pressed: active, on a canvas that takes input.</summary>
	static IEnumerable<Button> AllButtons()
	{
		return Canvases()
			.Where(c => c.interactable && c.blocksRaycasts)
			.SelectMany(c => Below<Button>(c.gameObject));
	}

	/// <summary>The components of that kind on the object and under it that are active.</summary>
	static IEnumerable<T> Below<T>(GameObject gameObject)
	{
		if (!gameObject.activeSelf)
		{
			return Enumerable.Empty<T>();
		}
		var children = Enumerable.Range(0, gameObject.transform.childCount).Select(i => gameObject.transform.GetChild(i).gameObject);
		return new[] { gameObject.GetComponent<T>() }.Where(c => c != null).Concat(children.SelectMany(Below<T>));
	}
}
