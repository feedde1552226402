// Stand-in for the TJ / TG ad and analytics SDK (TJ.DevKit, TJ.SDK.WakeUpAd, TJCfgHelp, TJADHelp,
// TJApp, TGAnalyzeEventHelp). A plain stand-in: no ad is served; what would be shown or sent is
// written to the log, and the reward video counts as watched at once.
using System;
using UnityEngine;

namespace TJ.DevKit
{
	public static class TJDK
	{
		static GameObject sdk;

		/// <summary>The SDK's T components, making one if it has none.</summary>
		public static T[] GetComponentsWithInit<T>() where T : Component, new()
		{
			sdk ??= new GameObject("TJDK");
			if (sdk.GetComponent<T>() == null)
			{
				sdk.AddComponent<T>();
			}
			return sdk.transform.GetComponents<T>();
		}
	}
}

namespace TJ.SDK.WakeUpAd
{
	public class Manager : MonoBehaviour
	{
		public float threshold;
	}
}

public static class TJCfgHelp
{
	public static bool TJCfgCanShowAD() => true;
}

public static class TJADHelp
{
	public static void ShowDownBanner() => Debug.Log("ad: banner");

	public static void ShowNormal() => Debug.Log("ad: interstitial");

	/// <summary>The video is watched at once and the callback told so.</summary>
	public static void ShowRewardVideo(Action<bool> onFinished)
	{
		Debug.Log("ad: reward video");
		onFinished(true);
	}
}

public static class TJApp
{
	/// <summary>The store channel; not "haoyou" unless set.</summary>
	public static string channel = "";

	public static void Quit() => Application.Quit();
}

public static class TGAnalyzeEventHelp
{
	public static void AnalyzeEvent(string eventName) => Debug.Log("event: " + eventName);

	public static void AnalyzeLevelStart(string level) => Debug.Log("level start: " + level);

	public static void AnalyzeLevelFinish(string level) => Debug.Log("level finish: " + level);

	public static void AnalyzeLevelFail(string level) => Debug.Log("level fail: " + level);
}
