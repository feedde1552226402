/*
 * Runs one race round as a small state machine, keeping the player's progress rank updated while
 * racing and persisting coins. Each screen change hides every canvas group and then enables one.
 * SetMenu resets the level, player, AI and props. SetGame starts a countdown coroutine that
 * releases the player and AIs. During GAME, Update re-ranks every frame from spline progress. A
 * round ends in SetLevelComplete, or in SetGameRevive, then ReviveCallBack, which either resumes
 * the race or calls SetGameover.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dreamteck.Splines;
using TJ.DevKit;
using TJ.SDK.WakeUpAd;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
	[System.Serializable]
	public class PlayerInfo
	{
		[SerializeField]
		public string PlayerName;

		[SerializeField]
		public double PlayerPercent;

		[SerializeField]
		public EnumPlayerType PlayerTypeEnum;

		[SerializeField]
		public Transform PlayerTransform;
	}

	[System.Serializable]
	public enum EnumPlayerType
	{
		Player = 0,
		NPC = 1
	}

	public enum GameState
	{
		MENU = 0,
		GAME = 1,
		LEVELCOMPLETE = 2,
		GAMEOVER = 3,
		GAMEREVIVE = 4
	}

	/// <summary>
	/// Fixed revive limit; the per-round count is ReveiveCount, which SetMenu resets to it.
	/// </summary>
	public const int SUMREVIVECOUNT = 1;

	/// <summary>
	/// Static, so other classes read the current screen state without a reference, and Update ranks
	/// only while it is GAME.
	/// </summary>
	public static GameState gameState;

	[Header(" Static ")]
	public static int COINS;

	[Header(" Managers ")]
	public AIManager aiManager;

	public PlayerController playerController;

	private bool cameraLookPlayer;

	public bool istart;

	[Header(" Canvases ")]
	public CanvasGroup MENU;

	public CanvasGroup GAME;

	public CanvasGroup LEVELCOMPLETE;

	public CanvasGroup GAMEOVER;

	public CanvasGroup GAMEREVIVE;

	private CanvasGroup[] canvases;

	[Header(" UI Stuff ")]
	public Text timerText;

	public Text liveRankingText;

	public Text levelText;

	[Header(" Live Ranking ")]
	public SplineFollower[] followers;

	public Slider progressionSlider;

	public int playerRank;

	public GameObject[] skins;

	public static GameController Instance;

	[Header("排行榜中所有玩家的信息")]
	[SerializeField]
	public List<PlayerInfo> NPCAndPlayerRankList = new List<PlayerInfo>();

	[Header("所有玩家在飞行时信息记录")]
	[SerializeField]
	public List<Vector3> NPCAndPlayerStarFlyInfoList = new List<Vector3>();

	[Header("倒计时")]
	[Header("看广告复活")]
	public Button BtnReviveWatchAd;

	[Header("复活的进度")]
	public double Progress;

	public int ReveiveCount = SUMREVIVECOUNT;

	[Header("复活倒计时")]
	public int TimeCount;

	private bool isFinish;

	/// <summary>
	/// Static, so the count of end-of-round ad attempts keeps growing across rounds instead of
	/// restarting with each one.
	/// </summary>
	private static int DelayShowNormalCount;

	/// <summary>
	/// False whenever the ad config forbids ads; otherwise true while revives remain, so with
	/// SUMREVIVECOUNT at 1 a round allows one revive.
	/// </summary>
	public bool CanRevive
	{
		get
		{
			if (!TJCfgHelp.TJCfgCanShowAD())
			{
				return false;
			}
			return ReveiveCount > 0;
		}
	}

	private void Awake()
	{
		Instance = this;
		// Loads saved coins; with no saved key this gives 0.
		COINS = PlayerPrefs.GetInt("COINS");
		UpdateCoinsTexts();
	}

	/// <summary>
	/// Only saves COINS to PlayerPrefs; no text is touched here.
	/// </summary>
	public void UpdateCoinsTexts()
	{
		PlayerPrefs.SetInt("COINS", COINS);
	}

	private void Start()
	{
		SoundManger.Instance.SetUp();
		// Must be built before SetMenu, which hides every entry of this array.
		canvases = new CanvasGroup[] { MENU, GAME, LEVELCOMPLETE, GAMEOVER, GAMEREVIVE };
		SetMenu();
		StartCoroutine(IEnumerator_ShowUpAutoRefreshBanner());
		foreach (Manager manager in TJDK.GetComponentsWithInit<Manager>())
		{
			manager.threshold = 5f;
		}
	}

	/// <summary>
	/// Shows the banner at once and again every 150 seconds of real time, so pausing with timeScale
	/// does not delay it.
	/// </summary>
	private IEnumerator IEnumerator_ShowUpAutoRefreshBanner()
	{
		while (true)
		{
			TJADHelp.ShowDownBanner();
			yield return new WaitForSecondsRealtime(150f);
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			TJApp.Quit();
		}
		if (!cameraLookPlayer && gameState == GameState.GAME)
		{
			RankPlayers();
		}
	}

	public GameObject GetAISKin()
	{
		return skins[Random.Range(0, skins.Length)];
	}

	public GameObject GetPlayerSKin()
	{
		return skins[7];
	}

	public void SetRevivePlayerAndNPCPosition()
	{
		playerController.ReviveAttachToRoad();
	}

	/// <summary>
	/// Rebuilt on every ranked frame, with the player first. The stable descending sort puts the
	/// leader at index 0 and, on equal percent, keeps the player ahead of NPCs.
	/// </summary>
	private void NpcAndPlayerRank()
	{
		NPCAndPlayerRankList.Clear();
		for (int i = 0; i < followers.Length; i++)
		{
			if (i == 0)
			{
				NPCAndPlayerRankList.Add(new PlayerInfo
				{
					PlayerName = NameCreater.GetPlayerName(),
					PlayerPercent = followers[0].result.percent,
					PlayerTypeEnum = EnumPlayerType.Player,
					PlayerTransform = followers[0].character
				});
				continue;
			}
			NPCAndPlayerRankList.Add(new PlayerInfo
			{
				PlayerName = AIManager.Instance.NpcNameList[i - 1],
				PlayerPercent = followers[i].result.percent,
				PlayerTypeEnum = EnumPlayerType.NPC,
				PlayerTransform = followers[i].character
			});
		}
		NPCAndPlayerRankList = NPCAndPlayerRankList.OrderByDescending(p => p.PlayerPercent).ToList();
	}

	/// <summary>
	/// Starts at the follower count and subtracts one for each NPC strictly behind the player.
	/// Example: 4 followers with the player ahead of 2 gives rank 4 - 2 = 2. Ties do not count, so
	/// a tied player ranks lower.
	/// </summary>
	private void RankPlayers()
	{
		playerRank = followers.Length;
		for (int i = 1; i < followers.Length; i++)
		{
			if (followers[0].result.percent > followers[i].result.percent)
			{
				playerRank--;
			}
		}
		liveRankingText.text = $"第{playerRank}名";
		progressionSlider.value = (float)followers[0].result.percent;
		NpcAndPlayerRank();
	}

	public void NextLevel()
	{
		// Advances and saves the level, rebuilds the menu state, then starts the race at once
		// without waiting on the menu.
		MapManager.Instance.SetNextLevel();
		SetMenu();
		SetGame();
	}

	/// <summary>
	/// Resets per-round state: revives back to the limit, the finish guard cleared, the player and
	/// AI reset, and props recreated on the current map.
	/// </summary>
	public void SetMenu()
	{
		levelText.text = (MapManager.Instance.curLevel + 1).ToString();
		MapManager.Instance.FreshMapMaterial();
		istart = false;
		isFinish = false;
		ReveiveCount = SUMREVIVECOUNT;
		CameraCtrl.Instance.InitMenu();
		MyUtils.HideAllCGs(canvases);
		MyUtils.EnableCG(MENU);
		gameState = GameState.MENU;
		playerController.Reset();
		aiManager.Reset();
		playerController.IsStart = false;
		istart = true;
		Creat._instance.CreatProps();
		progressionSlider.value = (float)followers[0].result.percent;
	}

	public void SetGame()
	{
		CameraCtrl.Instance.WaitForRun();
		MyUtils.HideAllCGs(canvases);
		MyUtils.EnableCG(GAME);
		gameState = GameState.GAME;
		playerController.IsStart = false;
		StartCoroutine("TimerCoroutine");
		TGAnalyzeEventHelp.AnalyzeEvent("start");
		TGAnalyzeEventHelp.AnalyzeLevelStart("level" + MapManager.Instance.curLevel);
		TGAnalyzeEventHelp.AnalyzeEvent("GameStart");
	}

	/// <summary>
	/// Shows 3, then 2 and 1 at 0.8 second steps with a scale pop, then the start text for 0.5
	/// seconds. That totals about 2.85 seconds of scaled time before the camera, player and AIs
	/// start. IsStart goes true only after Go.
	/// </summary>
	private IEnumerator TimerCoroutine()
	{
		timerText.transform.parent.gameObject.SetActive(true);
		int timer = 3;
		timerText.text = timer.ToString();
		yield return new WaitForSeconds(0.75f);
		for (int i = 0; i < 2; i++)
		{
			timerText.text = (--timer).ToString();
			timerText.transform.localScale = Vector3.one * 0.5f;
			timerText.transform.DOScale(1.1f, 0.5f).SetEase(Ease.OutBack);
			yield return new WaitForSeconds(0.8f);
		}
		timerText.transform.localScale = Vector3.one * 0.5f;
		timerText.transform.DOScale(1.1f, 0.5f).SetEase(Ease.OutBack);
		timerText.text = "开始";
		SoundManger.Instance.PlaySound("start");
		yield return new WaitForSeconds(0.5f);
		timerText.transform.parent.gameObject.SetActive(false);
		CameraCtrl.Instance.StartRun();
		playerController.Go();
		playerController.IsStart = true;
		aiManager.ReleaseAIs();
	}

	/// <summary>
	/// The isFinish guard makes repeat calls do nothing until SetMenu clears it.
	/// </summary>
	public void SetLevelComplete()
	{
		if (!isFinish)
		{
			isFinish = true;
			Debug.Log("SetLevelComplete");
			MyUtils.HideAllCGs(canvases);
			MyUtils.EnableCG(LEVELCOMPLETE);
			UIRank.Instance.RefreshRankItem();
			TGAnalyzeEventHelp.AnalyzeLevelFinish("level" + MapManager.Instance.curLevel);
			TGAnalyzeEventHelp.AnalyzeEvent("GameComplete");
			StartCoroutine(DelayShowNormal());
			if (NPCAndPlayerRankList == null || NPCAndPlayerRankList.Count <= 0)
			{
				return;
			}
			if (NPCAndPlayerRankList[0].PlayerTypeEnum == EnumPlayerType.Player)
			{
				TGAnalyzeEventHelp.AnalyzeEvent("first");
			}
			// Sends the player's 1-based place from the last sorted list, for example "number3"
			// when the player sits at index 2.
			for (int i = 0; i < NPCAndPlayerRankList.Count; i++)
			{
				if (NPCAndPlayerRankList[i].PlayerTypeEnum == EnumPlayerType.Player)
				{
					TGAnalyzeEventHelp.AnalyzeEvent("number" + (i + 1));
				}
			}
		}
	}

	public void SetGameRevive()
	{
		Debug.Log("game revive");
		// Resets to 9 each time the revive screen opens.
		TimeCount = 9;
		gameState = GameState.GAMEREVIVE;
		MyUtils.HideAllCGs(canvases);
		MyUtils.EnableCG(GAMEREVIVE);
		UIGameRevive.Instance.Init(followers[0].result.percent);
		TGAnalyzeEventHelp.AnalyzeEvent("revivecome");
	}

	/// <summary>
	/// On success, returns to GAME in FLY mode, reattaches the player to the road and uses up one
	/// revive. On failure, ends the round.
	/// </summary>
	public void ReviveCallBack(bool success)
	{
		if (success)
		{
			gameState = GameState.GAME;
			playerController.SetPlayerControlMode(PlayerController.CONTROLMODE.FLY);
			MyUtils.HideAllCGs(canvases);
			MyUtils.EnableCG(GAME);
			SetRevivePlayerAndNPCPosition();
			Instance.ReveiveCount--;
			TGAnalyzeEventHelp.AnalyzeEvent("revive");
		}
		else
		{
			SetGameover();
		}
	}

	public void SetGameover()
	{
		istart = false;
		Debug.Log("game over");
		MyUtils.HideAllCGs(canvases);
		MyUtils.EnableCG(GAMEOVER);
		gameState = GameState.GAMEOVER;
		SoundManger.Instance.PlaySound("fail");
		// Progress runs 0 to 1 and is truncated, so 0.637 shows as 63.
		UIGameOver.Instance.SetCompleteText((int)(followers[0].result.percent * 100.0));
		StartCoroutine(DelayShowNormal());
		TGAnalyzeEventHelp.AnalyzeLevelFail("level" + MapManager.Instance.curLevel);
		TGAnalyzeEventHelp.AnalyzeEvent("GameoFail");
	}

	/// <summary>
	/// Waits 1 real second, then counts the call. On the "haoyou" channel only every third call
	/// (3rd, 6th, ...) shows the ad; other channels show it on every call.
	/// </summary>
	private IEnumerator DelayShowNormal()
	{
		yield return new WaitForSecondsRealtime(1f);
		DelayShowNormalCount++;
		if (TJApp.channel == "haoyou")
		{
			if (DelayShowNormalCount % 3 == 0)
			{
				TJADHelp.ShowNormal();
			}
		}
		else
		{
			TJADHelp.ShowNormal();
		}
	}
}
