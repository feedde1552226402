using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The revive screen: the progress made and GameController's TimeCount, counted down each real second.
/// Watching the reward video revives; the countdown's end does not.
/// </summary>
public class UIGameRevive : MonoBehaviour
{
	public static UIGameRevive Instance;

	public Text ProgressText;

	public Text TimeCountText;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		GameController.Instance.BtnReviveWatchAd.onClick.AddListener(BtnReviveWatchAdClick);
	}

	public void Init(double percent)
	{
		ProgressText.text = (int)(percent * 100.0) + "%";
		TimeCountText.text = GameController.Instance.TimeCount.ToString();
		StopCoroutine("CountDown");
		StartCoroutine("CountDown");
	}

	private IEnumerator CountDown()
	{
		while (GameController.Instance.TimeCount > 0)
		{
			yield return new WaitForSecondsRealtime(1f);
			GameController.Instance.TimeCount--;
			TimeCountText.text = GameController.Instance.TimeCount.ToString();
		}
		GameController.Instance.ReviveCallBack(false);
	}

	private void BtnReviveWatchAdClick()
	{
		StopCoroutine("CountDown");
		TJADHelp.ShowRewardVideo(GameController.Instance.ReviveCallBack);
	}
}
