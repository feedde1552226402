/*
 * Checks the single rules behind the job tests by setting state directly (percents, speeds, leans,
 * props dropped at a point) and stepping one or two frames. Each check therefore sees the effect
 * of a known number of updates.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static GameController;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests
{
	/// <summary>
	/// One frame of GameHost.FrameTime, the same step Scene.Until uses.
	/// </summary>
	static void Frame() => PlayerLoop.RunFrame(GameHost.FrameTime);

	[Fact]
	public void Rank_ATieCountsAheadOfThePlayer_TheStableListKeepsThePlayerFirst()
	{
		var game = Scene.Load();
		Scene.Run("click Play");
		// Order is the player, then racers 0 to 3. Sorted by percent: racer 2 (0.6), then the
		// player and racer 0 tied at 0.5. A tie counts ahead of the player, so playerRank is 3,
		// while the stable sort keeps the player before racer 0.
		double[] percents = { 0.5, 0.5, 0.3, 0.6, 0.2 };
		for (int i = 0; i < percents.Length; i++)
		{
			game.followers[i].SetPercent(percents[i]);
		}
		Frame();
		Assert.Equal(3, game.playerRank);
		Assert.Equal("第3名", game.liveRankingText.text);
		var names = AIManager.Instance.NpcNameList;
		Assert.Equal(new[] { names[2], "我", names[0], names[1], names[3] }, game.NPCAndPlayerRankList.Select(p => p.PlayerName));
	}

	[Fact]
	public void Shop_AnOwnedRowIsSelected_TheSelectedRowDoesNothing()
	{
		Scene.Load();
		// Selecting owned row 1 demotes row 0 to Owned. Clicking the now-selected row changes
		// nothing.
		Assert.Contains("0/Owned, 1/Selected, 2/Locked, 3/Locked", Scene.Run("click 1/Owned"));
		Assert.Contains("0/Owned, 1/Selected, 2/Locked, 3/Locked", Scene.Run("click 1/Selected"));
	}

	[Fact]
	public void LoadGameData_FewerSavedRowsThanTheConfig_AddsTheConfigsRowsAtTheEnd()
	{
		// The save holds only two shop rows and omits Sound.
		Scene.Load(() => PlayerPrefs.SetString("SaveData",
			"{\"mGameProgressSaveData\":{\"Score\":7},\"mGameShopSavaData\":[{\"ShopItemType\":2},{\"ShopItemType\":1}]}"));
		var saved = GameDataManage.Instance.mSavaData;
		// The saved rows 2 and 1 load as Ownered and Selected, and the config's last two rows are
		// appended as Locked.
		Assert.Equal(new[] { ShopType.Ownered, ShopType.Selected, ShopType.Locked, ShopType.Locked }, saved.mGameShopSavaData.Select(r => r.ShopItemType));
		Assert.Equal(7, saved.mGameProgressSaveData.Score);
		// Sound is absent from the JSON and loads as true.
		Assert.True(saved.mGameProgressSaveData.Sound);
		Assert.Contains("0/Owned, 1/Selected, 2/Locked, 3/Locked", GameHost.Screen());
	}

	[Fact]
	public void Sound_OffInTheSaveMutesTheGame()
	{
		Scene.Load(() => PlayerPrefs.SetString("SaveData", "{\"mGameProgressSaveData\":{\"Sound\":false}}"));
		Assert.DoesNotContain("sound: start", Scene.Log(() => Scene.Run("click Play", "wait 3")));
	}

	[Fact]
	public void CatchUp_OnWhenThePlayerIsMoreThan5PercentAhead_OffOnlyOnce2PercentBehind_FasterForABetterRank()
	{
		var game = Scene.Load();
		Scene.Run("click Play", "wait 3");
		var racers = AIManager.Instance.aIControllers;
		var racer = racers[0];
		// At places the player and every racer, then runs two frames so their speeds update.
		void At(double player, double racerPercent)
		{
			game.followers[0].SetPercent(player);
			racers.ForEach(r => r.SetPercent(racerPercent));
			Frame();
			Frame();
		}
		// The player is 6% ahead, past the 5% threshold, so catch-up turns on and the speed rises
		// to between 26.2 and 51.
		At(0.5, 0.44);
		Assert.True(racer.FollwAdd);
		Assert.InRange(racer.follower.followSpeed, 26.2f, 51);
		// The racer is 1% ahead, which is not yet 2%, so catch-up stays on.
		At(0.5, 0.51);
		Assert.True(racer.FollwAdd);
		// At 3% ahead catch-up turns off and the speed returns to the 13.1–17 starting range.
		At(0.5, 0.53);
		Assert.False(racer.FollwAdd);
		Assert.InRange(racer.follower.followSpeed, 13.1f, 17);
		// 3% behind is under the 5% threshold, so catch-up stays off.
		At(0.5, 0.47);
		Assert.False(racer.FollwAdd);
	}

	[Fact]
	public void Stone_SlowsPlayerOrRacerTo8AndBreaks_ButNotDuringAPickupBoost()
	{
		Scene.Load();
		Scene.Run("click Play", "wait 3.2");
		var player = Scene.Player;
		GameObject Drop(GameObject prefab, Transform at = null)
		{
			// A prop placed one unit above its target and stepped one frame hits that target.
			var prop = Object.Instantiate(prefab);
			prop.transform.position = (at ?? player.transform).position + Vector3.up;
			Frame();
			return prop;
		}
		var stone = Drop(Creat._instance.StonePropPrefab[0]);
		Assert.Equal(8, player.parentFollower.followSpeed);
		Assert.Equal("broken", stone.GetComponent<Animator>().stateName);
		// Disabling every collider of a broken stone stops it from hitting a second time.
		Assert.All(stone.transform.GetComponents<Collider>(), c => Assert.False(c.enabled));
		var racer = AIManager.Instance.aIControllers[3];
		// The player is moved to 0.5 before the stone is dropped on racer 3.
		player.parentFollower.SetPercent(0.5);
		Drop(Creat._instance.StonePropPrefab[0], racer.transform);
		Scene.Run("wait 1");
		Assert.Equal(8, racer.follower.followSpeed);
		Scene.Run("key A");
		float y = racer.transform.position.y;
		Scene.Run("wait 1.5");
		// The thrown racer rises 4.5 units in 1.5 s, the same 3 units per second seen in the job
		// tests.
		Assert.Equal(y + 4.5f, racer.transform.position.y, 1);
		Drop(Creat._instance.SpeedAddProp[0]);
		Assert.Equal(20, player.parentFollower.followSpeed);
		Drop(Creat._instance.StonePropPrefab[0]);
		// During the pickup boost a stone leaves the speed at 20.
		Assert.Equal(20, player.parentFollower.followSpeed);
	}

	[Fact]
	public void Revive_OnlyOnceARound_TheSecondCrashIsGameOverWithThePercentDone()
	{
		var game = Scene.Load();
		Scene.Run("click Play", "wait 3.5");
		Scene.CrashIntoSea();
		Assert.Equal("swim", Scene.Player.animator2.stateName);
		// The single revive is used here, so the second crash below ends the round.
		Scene.Run("click WatchAd", "wait 1.5");
		string log = Scene.Log(() => Scene.CrashOnBeach());
		Assert.Equal("stand", Scene.Player.animator2.stateName);
		Assert.Equal(GameState.GAMEOVER, gameState);
		int done = int.Parse(Regex.Match(GameHost.Screen(), @"Complete: (\d+)%").Groups[1].Value);
		// Complete truncates. A percent of 0.376 shows 37, a difference between 0 and 1.
		Assert.InRange(game.followers[0].result.percent * 100 - done, 0, 1);
		Assert.Contains("sound: fail", log);
		Assert.DoesNotContain("ad: interstitial", log);
		// The interstitial appears only after 1.1 s more, not at the crash.
		Assert.Contains("ad: interstitial", Scene.Log(() => Scene.Run("wait 1.1")));
	}

	[Fact]
	public void Interstitial_OnHaoyouOnlyEveryThirdTime()
	{
		var game = Scene.Load();
		// Set after Load, because Load resets the channel to "".
		TJApp.channel = "haoyou";
		string log = Scene.Log(() =>
		{
			for (int i = 0; i < 3; i++)
			{
				game.SetGameover();
				Scene.Run("wait 1.1");
			}
		});
		// Three game overs on this channel give exactly one interstitial.
		Assert.Single(Regex.Matches(log, "ad: interstitial"));
	}

	[Fact]
	public void Level_WrapsOverTheMaps()
	{
		Scene.Load(() => PlayerPrefs.SetInt("GameLevel", 5));
		Assert.Contains("Level: 6", GameHost.Screen());
		// Level 5 shows Map1 and the next level Map0, as level 1 shows Map1 in NextLevel, so the
		// map index wraps.
		Assert.Equal("Map1", MapManager.Instance.GetCurMap().name);
		MapManager.Instance.SetNextLevel();
		Assert.Equal("Map0", MapManager.Instance.GetCurMap().name);
	}

	[Fact]
	public void Bump_FromBehindSwapsSpeeds_ALeaningPlayerKnocksTheRacerFlying_AheadNothing()
	{
		var game = Scene.Load();
		Scene.Run("click Play");
		var player = Scene.Player.parentFollower;
		var racers = AIManager.Instance.aIControllers;
		void Bump(int racer, double gap, float lean)
		{
			// Each racer sits at its own percent (0.3, 0.5, 0.7), apart from the others. The
			// player, at speed 13, is set just ahead of or behind a racer at speed 10.
			racers[racer].SetPercent(0.3 + 0.2 * racer);
			racers[racer].follower.followSpeed = 10;
			player.followSpeed = 13;
			player.motion.rotationOffset = new Vector3(0, 0, lean);
			player.SetPercent(0.3 + 0.2 * racer + gap);
			Frame();
		}
		// The player is ahead by 0.001, so nothing changes and the speed stays 13.
		Bump(0, 0.001, 0);
		Assert.Equal(13, player.followSpeed);
		Bump(1, -0.001, 0);
		// From behind with no lean, the speeds swap. The player takes 10 and the racer stays on
		// its follower.
		Assert.Equal(10, player.followSpeed);
		Assert.False(racers[1].IsFly);
		// From behind with a lean of -20, the racer is thrown off its follower.
		Bump(2, -0.001, -20);
		Assert.True(racers[2].IsFly);
		Assert.Null(racers[2].transform.parent);
	}

	[Fact]
	public void Camera_CloseUpAndPool_EaseATenthOfTheWayTowardTheirOwnPointEachFrame()
	{
		Scene.Load();
		var ctrl = CameraCtrl.Instance;
		var camera = Camera.main.transform;
		ctrl.RunToCloseUp();
		camera.position = ctrl.swimPoolTransform.position;
		Frame();
		// One frame eases the camera a tenth of the way from the pool to the close-up point.
		Scene.Near(Vector3.Lerp(ctrl.swimPoolTransform.position, ctrl.closeUpTransform.position, 0.1f), camera.position);
		ctrl.CloseUpToPool();
		camera.position = ctrl.closeUpTransform.position;
		Frame();
		Frame();
		// Two tenth-steps cover 1 − 0.9 × 0.9 = 0.19 of the way from the close-up point to the
		// pool.
		Scene.Near(Vector3.Lerp(ctrl.closeUpTransform.position, ctrl.swimPoolTransform.position, 0.19f), camera.position);
	}
}
