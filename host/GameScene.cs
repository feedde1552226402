using System.Collections.Generic;
using System.Linq;
using Dreamteck.Splines;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's one scene, laid out in code as the editor would have it: every script of src/ and the
/// plainest objects that their fields and lookups need. There is no art: textures, sprites,
/// materials and clips are blank. The slide is straight along z at height 5; leaning swings a racer
/// round it, one unit from its middle.
/// </summary>
public static class GameScene
{
	public const float TrackLength = 300;
	const float SlideHeight = 5;

	public static void Build()
	{
		// Prefabs live under an inactive root, so they get no messages and are not found by tag.
		var prefabs = Make("Prefabs");
		prefabs.SetActive(false);

		var config = Make("GameConfig");
		config.AddComponent<GameConfigData>().ShopItemInfoData = new[] { ShopType.Selected, ShopType.Ownered, ShopType.Locked, ShopType.Locked }
			.Select((type, i) => new ShopItem { ShopItemNmae = "Skin" + i, ShopItemPrice = 100 * i, ShopItemType = type, ShopItemSprite = new Sprite() })
			.ToArray();
		config.AddComponent<GameDataManage>().mSavaData = new SaveData
		{
			mGameProgressSaveData = new GameProgressSaveData { Sound = true },
			mGameShopSavaData = new List<GameShopSavaData>()
		};
		var sound = config.AddComponent<SoundManger>();
		sound.audioSource = config.AddComponent<AudioSource>();
		sound.clips = new[] { "start", "finish", "victory", "fail" }.Select(clip => new AudioClip { name = clip }).ToArray();

		Make("Main Camera", null, 0, 9, -10, "MainCamera").AddComponent<Camera>();
		var cameraCtrl = Make("CameraCtrl").AddComponent<CameraCtrl>();
		cameraCtrl.menuTransform = ViewPoint("MenuPoint", null, 0, 9, -10, 20);
		cameraCtrl.waitTransform = ViewPoint("WaitPoint", null, 0, 8, -7, 25);
		cameraCtrl.closeUpTransform = ViewPoint("CloseUpPoint", null, 8, 9, TrackLength - 5, 30);
		cameraCtrl.swimPoolTransform = ViewPoint("SwimPoolPoint", null, 0, 14, TrackLength + 40, 30);
		var cameraFollower = Make("CameraFollower").AddComponent<SplineFollower>();
		ViewPoint("RunView", cameraFollower.transform, 0, 3, -7, 15);
		cameraCtrl.cameraFollower = cameraFollower;
		cameraCtrl.runFollowerTransform = cameraFollower.transform;
		cameraCtrl.flyFollowerTransform = Make("FlyFollower").transform;
		ViewPoint("FlyView", cameraCtrl.flyFollowerTransform, 0, 3, -8, 15);

		var mapManager = Make("MapManager").AddComponent<MapManager>();
		mapManager.maps = new[] { Map("Map0", prefabs.transform), Map("Map1", prefabs.transform) };
		mapManager.texture2Ds = new[] { "Blue", "Green", "Sand" }.Select(texture => new Texture2D { name = texture }).ToArray();

		var playerFollower = Make("PlayerFollower").AddComponent<SplineFollower>();
		var player = Character("Player", playerFollower, "Player");
		var playerController = player.AddComponent<PlayerController>();
		playerController.rotationCenter = playerFollower.transform;
		playerController.maxAngle = 80;
		playerController.moveSpeedCoef = 140;
		playerController.flySpeed = 10;
		playerController.fallingSpeed = 0.5f;
		playerController.fallingSpeedIncreaseCoef = 0.005f;
		playerController.waterJumpVelocity = 6;
		playerController.projector = player.AddComponent<SplineProjector>();
		playerController.skinParent = Make("SkinParent", player.transform).transform;
		playerController.planer = Make("Glider", player.transform, 0, 1, 0).transform;
		playerController.planer.localScale = Vector3.zero;
		playerController.bubbleParticles = Make("Bubbles", player.transform).AddComponent<ParticleSystem>();
		playerController.confettiParticles = Make("Confetti", player.transform).AddComponent<ParticleSystem>();
		playerController.SpeedAdd = Make("SpeedLines", player.transform).AddComponent<ParticleSystem>();
		playerFollower.character = player.transform;

		var aiManager = Make("AIManager").AddComponent<AIManager>();
		aiManager.initialPercent = 0.02;
		aiManager.percentStep = 0.02;
		aiManager.materials = new[] { "Red", "Yellow", "Purple" }.Select(material => new Material { name = material }).ToArray();
		aiManager.aiNames = new[] { "小明", "小红", "阿强", "大壮", "小美", "老王" };
		aiManager.aiNamesColors = new[] { new Color(1, 0, 0), new Color(0, 0, 1), new Color(1, 1, 0) };
		aiManager.NpcNameList = new List<string>();
		aiManager.aIControllers = new List<AIController>();
		var followers = new List<SplineFollower> { playerFollower };
		for (int i = 0; i < 4; i++)
		{
			var follower = Make("Racer" + i, aiManager.transform).AddComponent<SplineFollower>();
			var racer = Character("AI", follower, "Untagged");
			var ai = racer.AddComponent<AIController>();
			ai.follower = follower;
			ai.AiParent = follower.transform;
			ai.maxAngle = 45;
			ai.angleSmooth = 2;
			// Children in the order that AIManager reads them: the body's renderer is the second.
			ai.nameText = Make("Name", racer.transform, 0, 1.5f, 0).AddComponent<TextMesh>();
			Make("Body", racer.transform).AddComponent<SkinnedMeshRenderer>();
			ai.skinParent = Make("SkinParent", racer.transform).transform;
			follower.character = racer.transform;
			followers.Add(follower);
		}

		var skins = Enumerable.Range(0, 8).Select(i => Skin("Skin" + i, prefabs.transform)).ToArray();

		var creatFollower = Make("Creat").AddComponent<SplineFollower>();
		creatFollower.followSpeed = 18;
		var creat = creatFollower.gameObject.AddComponent<Creat>();
		creat.spline = creatFollower;
		creat.SpeedAddProp = new[] { Prop("Pickup", "Prop", prefabs.transform) };
		var stone = Prop("Stone", "Stone", prefabs.transform);
		stone.AddComponent<StoneBroken>().animator = stone.AddComponent<Animator>();
		creat.StonePropPrefab = new[] { stone };

		var canvas = Make("Canvas");
		var menu = Canvas("Menu", canvas);
		var levelText = Label("Level", menu);
		var play = Button("Play", menu);
		var shop = Make("Shop", menu.transform).AddComponent<Shop>();
		shop.Content = Make("Content", shop.transform);
		var shopRow = Make("ShopItem", prefabs.transform);
		var rowState = shopRow.AddComponent<ShopItemUpdataState>();
		rowState.ImgShow = Make("Image", shopRow.transform).AddComponent<Image>();
		rowState.BtnSelected = Button("Selected", shopRow);
		rowState.BtnOwned = Button("Owned", shopRow);
		rowState.BtnLocked = Button("Locked", shopRow);
		shop.ShopItemPrefab = shopRow;

		var game = Canvas("Game", canvas);
		var timer = Make("Timer", game.transform);
		var timerText = Label("Countdown", timer);
		timer.SetActive(false);
		var rankText = Label("Rank", game);
		var slider = Make("Progress", game.transform).AddComponent<Slider>();

		var complete = Canvas("LevelComplete", canvas);
		complete.AddComponent<UIRank>().RankItems = followers.Select((follower, i) => Label("Place" + (i + 1), complete)).ToArray();
		var next = Button("Next", complete);

		var gameover = Canvas("Gameover", canvas);
		gameover.AddComponent<UIGameOver>().CompleteText = Label("Complete", gameover);
		var retry = Button("Retry", gameover);

		var revive = Canvas("Revive", canvas);
		var uiRevive = revive.AddComponent<UIGameRevive>();
		uiRevive.ProgressText = Label("Progress", revive);
		uiRevive.TimeCountText = Label("Countdown", revive);
		var watchAd = Button("WatchAd", revive);

		var gameController = Make("GameController").AddComponent<GameController>();
		gameController.aiManager = aiManager;
		gameController.playerController = playerController;
		gameController.MENU = menu.GetComponent<CanvasGroup>();
		gameController.GAME = game.GetComponent<CanvasGroup>();
		gameController.LEVELCOMPLETE = complete.GetComponent<CanvasGroup>();
		gameController.GAMEOVER = gameover.GetComponent<CanvasGroup>();
		gameController.GAMEREVIVE = revive.GetComponent<CanvasGroup>();
		gameController.timerText = timerText;
		gameController.liveRankingText = rankText;
		gameController.levelText = levelText;
		gameController.followers = followers.ToArray();
		gameController.progressionSlider = slider;
		gameController.skins = skins;
		gameController.BtnReviveWatchAd = watchAd;
		play.onClick.AddListener(gameController.SetGame);
		next.onClick.AddListener(gameController.NextLevel);
		retry.onClick.AddListener(gameController.SetMenu);

		playerController.gameController = gameController;
		mapManager.gameController = gameController;
		mapManager.RunFollowTrans = cameraFollower;
		mapManager.PathProjector = playerController.projector;
		mapManager.PlayerFollower = playerFollower;
		mapManager.aIManager = aiManager;
		mapManager.creat = creatFollower;
		cameraCtrl.playerFollower = playerFollower;
		cameraCtrl.playerTrans = player.transform;

		// A light that keeps its place above the player.
		Make("Sun", null, 0, 20, -10).AddComponent<CameraController>().target = player.transform;
	}

	static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, string tag = "Untagged")
	{
		var gameObject = new GameObject(name) { tag = tag };
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = new Vector3(x, y, z);
		return gameObject;
	}

	static Transform ViewPoint(string name, Transform parent, float x, float y, float z, float pitch)
	{
		var point = Make(name, parent, x, y, z).transform;
		point.localEulerAngles = new Vector3(pitch, 0, 0);
		return point;
	}

	static void Box(GameObject gameObject, Vector3 size, bool isTrigger, Vector3 center = default)
	{
		var box = gameObject.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = isTrigger;
		box.center = center;
	}

	/// <summary>
	/// A racer on the "Character" layer, one unit below its follower: a kinematic body and a solid box.
	/// </summary>
	static GameObject Character(string name, SplineFollower follower, string tag)
	{
		var character = Make(name, follower.transform, 0, -1, 0, tag);
		character.layer = 8;
		var body = character.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		Box(character, new Vector3(0.8f, 0.8f, 0.8f), false);
		return character;
	}

	/// <summary>
	/// A map: the spline, the road along it, the finish line, the pool behind it, the sea below and
	/// a beach on the right.
	/// </summary>
	static GameObject Map(string name, Transform parent)
	{
		var map = Make(name, parent);
		map.AddComponent<SplineComputer>().points = new[] { new Vector3(0, SlideHeight, 0), new Vector3(0, SlideHeight, TrackLength) };
		map.AddComponent<Renderer>().material = new Material { name = name };
		Box(Make("Road", map.transform, 0, SlideHeight - 1, TrackLength / 2, "Road"), new Vector3(4, 2, TrackLength), false);
		Box(Make("Finish", map.transform, 0, SlideHeight, TrackLength - 13, "Finish"), new Vector3(10, 10, 2), true);
		Box(Make("Pool", map.transform, 0, -9.5f, TrackLength + 15, "Water"), new Vector3(30, 21, 50), true);
		Box(Make("Sea", map.transform, 0, -5, TrackLength / 2, "Gameover"), new Vector3(400, 10, TrackLength + 400), false);
		Box(Make("Beach", map.transform, 30, -4.5f, TrackLength / 2, "Gameover"), new Vector3(48, 11, TrackLength + 200), false);
		return map;
	}

	/// <summary>A skin: the Animator on its root, "Character_Pelvis" under its first child.</summary>
	static GameObject Skin(string name, Transform parent)
	{
		var skin = Make(name, parent);
		skin.AddComponent<Animator>();
		Make("Character_Pelvis", Make("Armature", skin.transform).transform);
		return skin;
	}

	/// <summary>
	/// A pickup or a stone across the slide: a trigger that the player feels and a solid box that the
	/// racers bump into.
	/// </summary>
	static GameObject Prop(string name, string tag, Transform parent)
	{
		var prop = Make(name, parent, 0, 0, 0, tag);
		Box(prop, new Vector3(2, 2, 1), true, new Vector3(0, -1, 0));
		Box(prop, new Vector3(2, 2, 1), false, new Vector3(0, -1, 0));
		return prop;
	}

	static GameObject Canvas(string name, GameObject parent)
	{
		var canvas = Make(name, parent.transform);
		canvas.AddComponent<CanvasGroup>();
		return canvas;
	}

	static Text Label(string name, GameObject parent) => Make(name, parent.transform).AddComponent<Text>();

	static Button Button(string name, GameObject parent) => Make(name, parent.transform).AddComponent<Button>();
}
