/*
 * Each test loads the game through Scene and drives it with text commands (click, wait, press,
 * move, release, key), then checks the screen text GameHost returns, the captured log, and live
 * objects such as the followers, CameraCtrl and MapManager. Scene.Load clears PlayerPrefs and the
 * channel before every test, because the game keeps shared static state (gameState, COINS,
 * Time.timeScale). Scene.Run passes each command to GameHost.Execute and returns what the last one
 * returned, so each check sees the state after the whole sequence.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameController;

/// <summary>One short test a job of the game, played on the host's scene.</summary>
public class JobTests
{
	[Fact]
	public void Start_ShowsTheSavedLevel_FreshMapTexture_Banner_Coins()
	{
		// The setup action runs after PlayerPrefs is cleared and before GameHost.Load, so start-up
		// reads these values, and Scene.Log also captures the banner ad logged during loading.
		string log = Scene.Log(() => Scene.Load(() =>
		{
			PlayerPrefs.SetInt("GameLevel", 2);
			PlayerPrefs.SetInt("COINS", 40);
		}));
		// A saved GameLevel of 2 shows as "Level: 3", so the menu shows the stored level plus one.
		Assert.Contains("== Menu ==\nLevel: 3\n", GameHost.Screen());
		Assert.NotNull(MapManager.Instance.GetCurMap().GetComponent<Renderer>().material.mainTexture);
		Assert.Contains("ad: banner", log);
		Assert.Equal(40, COINS);
	}

	[Fact]
	public void Race_CountsDownThenEveryoneSlides_RankAndProgressFollow()
	{
		var game = Scene.Load();
		// The countdown reads 3 right after Play, 2 after 0.8 s, and the start text after another
		// 1.7 s.
		Assert.Contains("Countdown: 3", Scene.Run("click Play"));
		Assert.Contains("Countdown: 2", Scene.Run("wait 0.8"));
		Assert.Contains("Countdown: 开始", Scene.Run("wait 1.7"));
		// followers[0] is the player and the racers follow. The snapshot lets the check below show
		// that every one of them moved forward during the 3 s slide.
		double[] before = game.followers.Select(f => f.result.percent).ToArray();
		string screen = Scene.Run("wait 3");
		Assert.Equal(CameraCtrl.CameraState.followRun, CameraCtrl.Instance.cameraState);
		Assert.All(game.followers, (f, i) => Assert.True(f.result.percent > before[i]));
		Assert.Contains($"Rank: 第{game.playerRank}名", screen);
		// The progress slider shows the player's percent cast to float.
		Assert.Equal((float)game.followers[0].result.percent, game.progressionSlider.value);
	}

	[Fact]
	public void Steering_LeanPast34SlowsTheSlideTo10_LettingGoEasesBack()
	{
		Scene.Load();
		var follower = Scene.Player.parentFollower;
		// Dragging from x 540 to 700 leans the board. The lean must land between 34.1 and 41.5
		// degrees, and past 34 the follower slows from 13 to 10.
		Scene.Run("click Play", "wait 3", "press 540", "move 700", "wait 0.3");
		Assert.InRange(follower.motion.rotationOffset.z, 34.1f, 41.5f);
		Assert.Equal(10, follower.followSpeed);
		Scene.Run("release", "wait 0.4");
		// 0.4 s after release, the lean has eased back below 34 and the speed is 13 again.
		Assert.InRange(follower.motion.rotationOffset.z, 1, 34);
		Assert.Equal(13, follower.followSpeed);
	}

	[Fact]
	public void Glide_HardLeanThrowsThePlayerOff_DragTurns_LandsAfter2sWhereItCameDown()
	{
		Scene.Load();
		var player = Scene.Player;
		// A drag to 1000 from a press at 540 leans hard enough to unparent the player, so it flies
		// and the camera follows the flight.
		Scene.Run("click Play", "wait 3.5", "press 540", "move 1000");
		Assert.Null(player.transform.parent);
		Assert.Equal("fly", player.animator2.stateName);
		Assert.Equal(CameraCtrl.CameraState.followFly, CameraCtrl.Instance.cameraState);
		Scene.Run("move 1080");
		// Dragging further, to 1080, turns the flying player to 10.4 degrees of yaw.
		Assert.Equal(10.4f, player.transform.eulerAngles.y, 1);
		Scene.Run("move 1000", "release", "wait 1.5");
		// After 1.5 s in the air the glider scale is 0.4 and the player is still unparented.
		Assert.Equal(0.4f, player.planer.localScale.x, 3);
		Assert.Null(player.transform.parent);
		float z = 0;
		// The player lands within one more second, once it has positive z and a parent again.
		Assert.True(Scene.Until(() => (z = player.transform.position.z) > 0 && player.transform.parent != null, 1));
		// The landing percent equals world z divided by TrackLength. For example, z 120 on a
		// 400-long track gives 0.3.
		Assert.Equal(z / GameScene.TrackLength, player.parentFollower.result.percent, 2);
		Assert.Equal(Vector3.zero, player.planer.localScale);
		Assert.Equal(CameraCtrl.CameraState.followRun, CameraCtrl.Instance.cameraState);
	}

	[Fact]
	public void Crash_ShowsReviveWithProgressAndCountdown_WatchingTheAdRevivesAtTakeOff()
	{
		var game = Scene.Load();
		Scene.Run("click Play", "wait 3.5");
		Scene.CrashIntoSea();
		string screen = GameHost.Screen();
		Assert.Contains("== Revive ==", screen);
		Assert.Contains("Countdown: 9", screen);
		// The revive screen truncates the percent with an int cast, so 0.237 shows as "Progress:
		// 23%".
		Assert.Contains($"Progress: {(int)(game.followers[0].result.percent * 100)}%", screen);
		Assert.Contains("Countdown: 8", Scene.Run("wait 1"));
		Assert.Contains("== Game ==", Scene.Run("click WatchAd"));
		// Watching the ad puts the player back on its follower, at game.Progress, and leaves
		// ReveiveCount at 0.
		Assert.Equal(Scene.Player.parentFollower.transform, Scene.Player.transform.parent);
		Assert.Equal(game.Progress, game.followers[0].result.percent, 2);
		Assert.Equal(0, game.ReveiveCount);
	}

	[Fact]
	public void PickupsAndStones_CreatDrops7And6_APickupGives20_AStoneBreaks()
	{
		Scene.Load();
		// 16 s of menu frames let Creat fill the Road object with exactly 7 pickups and 6 stones
		// before the race.
		Scene.Run("wait 16");
		var road = GameObject.FindWithTag("Road").transform;
		var props = Enumerable.Range(0, road.childCount).Select(road.GetChild).ToList();
		Assert.Equal(7, props.Count(p => p.tag == "Prop"));
		Assert.Equal(6, props.Count(p => p.tag == "Stone"));
		Scene.Run("click Play");
		Assert.True(Scene.Until(() => Scene.Player.IsSpeedAddState, 15));
		Assert.Equal(20, Scene.Player.parentFollower.followSpeed);
		// The null-conditional is needed because some Road children may have no Animator.
		Assert.True(Scene.Until(() => props.Any(p => p.GetComponent<Animator>()?.stateName == "broken"), 20));
	}

	[Fact]
	public void Racers_SpacedWithNamesColoursMaterialsSpeeds_Swerve_SwimAfterTheFinish_AKnocksThemFlying()
	{
		var game = Scene.Load();
		var ais = AIManager.Instance;
		// All four racer names are distinct and taken from aiNames.
		Assert.Equal(4, ais.NpcNameList.Distinct().Intersect(ais.aiNames).Count());
		for (int i = 0; i < ais.aIControllers.Count; i++)
		{
			var ai = ais.aIControllers[i];
			// Racer i sits on followers[i + 1], starting at 0.02, 0.04, 0.06 and 0.08.
			Assert.Equal(0.02 + i * 0.02, game.followers[i + 1].result.percent, 6);
			Assert.Equal(ais.NpcNameList[i], ai.nameText.text);
			Assert.Contains(ai.nameText.color, ais.aiNamesColors);
			Assert.Contains(ai.transform.GetChild(1).GetComponent<SkinnedMeshRenderer>().material.name, ais.materials.Select(m => m.name));
			Assert.InRange(ai.initialSpeed, 13.1f, 17);
		}
		Scene.Run("click Play", "wait 3");
		// Within 10 s at least one racer swerves, which shows as a non-zero lean.
		Assert.True(Scene.Until(() => ais.aIControllers.Any(ai => ai.follower.motion.rotationOffset.z != 0), 10));
		var first = ais.aIControllers[0];
		first.SetPercent(0.94);
		// A racer placed at 0.94 passes the finish and swims, with y between -20 and 1.4.
		Assert.True(Scene.Until(() => first.animator.stateName == "swim", 5));
		Assert.InRange(first.transform.position.y, -20, 1.4f);
		Input.SetKey(KeyCode.A, true);
		Scene.Run("wait 0.2");
		Input.SetKey(KeyCode.A, false);
		// Holding A for 0.2 s throws every racer off its follower.
		Assert.All(ais.aIControllers, ai => Assert.True(ai.IsFly && ai.transform.parent == null));
		float y = ais.aIControllers[1].transform.position.y;
		Scene.Run("wait 1");
		// A thrown racer rises 3 units in one second.
		Assert.Equal(y + 3, ais.aIControllers[1].transform.position.y, 1);
	}

	[Fact]
	public void Finish_SlowMotionDiveWithConfetti_ThePoolCompletesTheLevelWithTheRankList()
	{
		var game = Scene.Load();
		var player = Scene.Player;
		string log = Scene.Log(() =>
		{
			Scene.Run("click Play");
			Assert.True(Scene.Until(() => gameState == GameState.LEVELCOMPLETE, 60));
			// On finishing, time runs at 0.4, confetti plays and the camera is in close-up, all
			// before the panel fades in.
			Assert.Equal(0.4f, Time.timeScale);
			Assert.True(player.confettiParticles.isPlaying);
			Assert.Equal(CameraCtrl.CameraState.closeUp, CameraCtrl.Instance.cameraState);
			Assert.True(Scene.Until(() => game.LEVELCOMPLETE.alpha == 1, 10));
			Scene.Run("wait 1.1");
		});
		Scene.Near(CameraCtrl.Instance.swimPoolTransform.position, Camera.main.transform.position);
		// 1.1 s after the panel reaches full alpha, time is back to 1 and the camera has reached
		// the pool.
		Assert.Equal(1, Time.timeScale);
		Assert.Equal("swim", player.animator2.stateName);
		// place is 1-based. The entry named "我" is the player's own, and its place also names the
		// "event: number" log line.
		int place = game.NPCAndPlayerRankList.FindIndex(p => p.PlayerName == "我") + 1;
		string screen = GameHost.Screen();
		Assert.Contains($"Place{place}: {place} 我", screen);
		Assert.All(AIManager.Instance.NpcNameList, name => Assert.Contains(name, screen));
		foreach (string line in new[] { "sound: finish", "sound: victory", "level finish: level0", "event: GameComplete", "event: number" + place, "ad: interstitial" })
		{
			Assert.Contains(line, log);
		}
	}

	[Fact]
	public void NextLevel_SavesTheLevel_EveryFollowerMovesToTheNewMap_CountdownAtOnce()
	{
		var game = Scene.Load();
		// Going straight to level complete lets Next run without playing a race.
		game.SetLevelComplete();
		Assert.Contains("Countdown: 3", Scene.Run("click Next"));
		// Next saves the level going from 0 to 1 and shows "Countdown: 3" at once.
		Assert.Equal(1, PlayerPrefs.GetInt("GameLevel"));
		var map = MapManager.Instance;
		Assert.Equal("Map1", map.GetCurMap().name);
		// Only one map stays under MapManager, so the old map is removed.
		Assert.Equal(1, map.transform.childCount);
		var spline = map.GetCurSplineComputer();
		// Every follower, RunFollowTrans, creat and the PathProjector must share the new map's
		// spline computer. If any kept the old one, it would still follow the removed track.
		Assert.All(game.followers.Append(map.RunFollowTrans).Append(map.creat), f => Assert.Same(spline, f.computer));
		Assert.Same(spline, map.PathProjector.computer);
	}

	[Fact]
	public void Retry_AfterTheCountdownRunsOut_BackToTheMenuWithEveryoneResetAndNewProps()
	{
		var game = Scene.Load();
		Scene.Run("click Play", "wait 3.5");
		Scene.CrashIntoSea();
		// 9.5 s with no choice runs out the revive countdown and shows game over.
		Assert.Contains("== Gameover ==", Scene.Run("wait 9.5"));
		var road = GameObject.FindWithTag("Road").transform;
		int props = road.childCount;
		Assert.Contains("== Menu ==", Scene.Run("click Retry"));
		Assert.Equal(Scene.Player.parentFollower.transform, Scene.Player.transform.parent);
		Assert.Equal("wait", Scene.Player.animator2.stateName);
		// Retry puts the player back at 0 and racer follower i at i × 0.02, the starting grid.
		Assert.All(game.followers, (f, i) => Assert.Equal(i == 0 ? 0 : i * 0.02, f.result.percent, 2));
		Scene.Run("wait 3.5");
		// Creat drops new props on the menu, so the Road object gains children within 3.5 s.
		Assert.True(road.childCount > props);
	}

	[Fact]
	public void Shop_ALockedRowIsSelected_SavedAndReadBackAtTheNextStart()
	{
		Scene.Load();
		// Each shop button reads index/state. Row 0 starts Selected and row 1 Owned.
		Assert.Contains("buttons: Play, 0/Selected, 1/Owned, 2/Locked, 3/Locked", GameHost.Screen());
		// Selecting locked row 2 demotes the previously selected row 0 to Owned.
		Assert.Contains("0/Owned, 1/Owned, 2/Selected, 3/Locked", Scene.Run("click 2/Locked"));
		// ShopItemType 1 is Selected in the saved JSON.
		Assert.Contains("\"ShopItemType\":1", PlayerPrefs.GetString("SaveData"));
		// Reloading without Scene.Load keeps PlayerPrefs, so the saved selection is read back.
		GameHost.Load();
		Assert.Contains("0/Owned, 1/Owned, 2/Selected, 3/Locked", GameHost.Screen());
	}

	[Fact]
	public void SaveKey_QSavesTheGameData()
	{
		Scene.Load();
		// Nothing is saved until Q is pressed.
		Assert.False(PlayerPrefs.HasKey("SaveData"));
		Scene.Run("key Q");
		Assert.Equal(JsonUtility.ToJson(GameDataManage.Instance.mSavaData), PlayerPrefs.GetString("SaveData"));
	}

	[Fact]
	public void Camera_MenuWaitRunFlyPhases_FieldOfViewEases_TheLightKeepsItsOffset()
	{
		Scene.Load();
		var ctrl = CameraCtrl.Instance;
		var camera = Camera.main;
		// light is the CameraController object, which must keep its offset from the player.
		var light = UnityEngine.Object.FindObjectOfType<CameraController>().transform;
		var offset = light.position - Scene.Player.transform.position;
		Assert.Equal(ctrl.menuTransform.position, camera.transform.position);
		Scene.Run("click Play");
		Assert.Equal(CameraCtrl.CameraState.wait, ctrl.cameraState);
		Assert.Equal(ctrl.waitTransform.position, camera.transform.position);
		Scene.Run("wait 8");
		// After 8 s of running, the field of view has eased to 50, rounded to whole degrees.
		Assert.Equal(50, camera.fieldOfView, 0);
		Scene.Near(ctrl.runFollowerTransform.GetChild(0).position, camera.transform.position);
		Scene.Run("press 540", "move 1000", "release", "wait 1.8");
		Assert.Equal(CameraCtrl.CameraState.followFly, ctrl.cameraState);
		// In flight, the field of view widens to between 55 and 60.
		Assert.InRange(camera.fieldOfView, 55, 60);
		Scene.Near(offset, light.position - Scene.Player.transform.position);
	}

	[Fact]
	public void Quit_EscapeQuitsAndSavesPlayerPrefs()
	{
		Scene.Load();
		string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
		// The file is deleted first, so the check below proves that Escape wrote it again.
		File.Delete(file);
		Scene.Run("key Escape");
		Assert.True(Application.isQuitting);
		Assert.Contains("\"COINS\"", File.ReadAllText(file));
	}
}
