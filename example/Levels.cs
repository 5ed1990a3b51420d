// The host's part: the levels "menu", "game" and "tutorial" built in code, as the editor's scenes
// and prefabs would hold them. Blank sprites and silent clips stand in for the art and sound.
using System;
using System.Collections.Generic;
using SpriteRunner.Entities;
using SpriteRunner.Entities.Player;
using SpriteRunner.GUI;
using SpriteRunner.GUI.Components;
using SpriteRunner.Managers;
using SpriteRunner.Tools;
using UnityEngine;

public static class Levels
{
	/// <summary>The Sparrow settings server (stubs/server) on this machine.</summary>
	public static string configUrl = "http://127.0.0.1:8765/config.txt";

	/// <summary>
	/// Must run before the first Engine.LoadLevel, as Program.Main does, so the names "menu",
	/// "game" and "tutorial" resolve to their builders.
	/// </summary>
	public static void Register()
	{
		// Gravity is set once for every level; the world camera, the background bodies and the
		// hills switch it off on their own Rigidbodies.
		Physics.gravity = new Vector3(0f, -40f, 0f);
		Engine.RegisterLevel("menu", BuildMenu);
		Engine.RegisterLevel("game", BuildGame);
		Engine.RegisterLevel("tutorial", BuildTutorial);
	}

	/// <summary>
	/// Creates a named object under parent (null makes it a scene root) and places it in the
	/// parent's local space; every builder here goes through it.
	/// </summary>
	static GameObject Make(string name, Transform parent, float x, float y, float z)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>
	/// Gives the object a blank sprite of the given world size, named after the object.
	/// </summary>
	static SpriteRenderer Sprite(GameObject go, float width, float height)
	{
		SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
		sr.sprite = new Sprite(go.name, width, height);
		return sr;
	}

	static TextMesh Text(string name, Transform parent, float x, float y, string text)
	{
		TextMesh tm = Add<TextMesh>(Make(name, parent, x, y, 0f));
		tm.text = text;
		return tm;
	}

	/// <summary>
	/// The button sits one unit nearer the camera than its menu's texts, and its BoxCollider, read
	/// back after Button is added, is sized to the 3 by 1 sprite so the tap area matches what is
	/// drawn.
	/// </summary>
	static Button MakeButton(string name, Transform parent, float x, float y)
	{
		GameObject go = Make(name, parent, x, y, -1f);
		Sprite(go, 3f, 1f);
		Button button = Add<Button>(go);
		button.GetComponent<BoxCollider>().size = new Vector3(3f, 1f, 1f);
		return button;
	}

	/// <summary>The world camera, and the GUI camera far above it whose children are the menus.</summary>
	static Transform Cameras(string background)
	{
		// The world camera is tagged MainCamera and sits 2 units up and 10 behind the origin.
		GameObject main = Make("Main Camera", null, 0f, 2f, -10f);
		main.tag = "MainCamera";
		Add<Camera>(main);
		Add<Rigidbody>(main).useGravity = false;
		Add<AudioSource>(main);
		// Tagged Background so BuildGame can find it by tag and hang the parallax layers under it.
		Make(background, null, 0f, 0f, 0f).tag = "Background";

		// At y 1000 the GUI camera and the menus placed at local z 11 in front of it are kept well
		// away from the world the main camera sees.
		GameObject gui = Make("GUI Camera", null, 0f, 1000f, -10f);
		gui.tag = "Singletons";
		Add<Camera>(gui);
		Add<GuiManager>(gui);
		Make("HighScore", null, 0f, 0f, 0f);
		return gui.transform;
	}

	static GameManager Managers(bool instructions, bool player)
	{
		// Every level makes its own GameManager on a Singletons-tagged object; the menu and
		// tutorial pass false for both flags, the game true for both.
		GameObject singletons = Make("Singletons", null, 0f, 0f, 0f);
		singletons.tag = "Singletons";
		GameManager game = Add<GameManager>(singletons);
		game.startWithInstructions = instructions;
		game.startWithPlayer = player;
		return game;
	}

	/// <summary>
	/// SfAd tries the integration names in the order given here, so the first name listed is the
	/// preferred one.
	/// </summary>
	static SfAd Placement(string name, string placement, SfAd.AdType type, params string[] integrations)
	{
		SfAd ad = Add<SfAd>(Make(name, null, 0f, 0f, 0f));
		ad.placement = placement;
		ad.adType = type;
		ad.integrations = integrations;
		return ad;
	}

	static void BuildMenu()
	{
		// Built only when no Sparrow instance exists, so coming back to the menu keeps the first
		// one and its state.
		if (Sparrow.GetInstance() == null) BuildSparrow();
		Transform gui = Cameras("Background");
		// The menu's GameManager gets speed 0; the game level leaves speed as GameManager sets it.
		Managers(false, false).speed = 0f;

		MainMenu menu = Add<MainMenu>(Make("MainMenu", gui, 0f, 0f, 11f));
		menu.textHighscore = Text("Highscore", menu.transform, 0f, 3f, "0");
		menu.buttonStart = MakeButton("Start", menu.transform, 0f, 1f);
		menu.buttonTutorial = MakeButton("Tutorial", menu.transform, 0f, -0.5f);
		menu.buttonMoreGames = MakeButton("MoreGames", menu.transform, 0f, -2f);
		menu.buttonToggleSound = MakeButton("Sound", menu.transform, 6f, -3.5f);
		Make("On", menu.buttonToggleSound.transform, 0f, 0f, 0f);
		Make("Off", menu.buttonToggleSound.transform, 0f, 0f, 0f);

		// The menu placement tries mbrix before lsf, the game-over placement in BuildGame tries
		// lsf before mbrix, and the more-games placement has only the backfill ls.
		Placement("SfAd MainMenu", "menu", SfAd.AdType.FullScreen, "mbrix", "lsf");
		Placement("SfAd MoreGames", "moregames", SfAd.AdType.MoreApps, "ls");
	}

	/// <summary>The monetisation layer's object: its configs, purchases and virtual goods; it survives level loads.</summary>
	static void BuildSparrow()
	{
		// Sparrow's configs sit on this root or on its children, where
		// SfLibBillerManager.Initialise and Program's state command look them up with the
		// InChildren lookups.
		GameObject root = Make("Sparrow", null, 0f, 0f, 0f);
		Sparrow sparrow = Add<Sparrow>(root);
		sparrow.teldanexId = "spriterunner";
		sparrow.configUrl = configUrl;
		// Both biller configs are added because SfLibBillerManager.Initialise picks one of them by
		// Sparrow's androidStore: Nokia for NokiaStore, Unibill otherwise.
		Add<SfUnibillConfig>(root);
		Add<SfNokiaBillerConfig>(root);

		Add<SfMediabrixConfig>(Make("SfMediabrixConfig", root.transform, 0f, 0f, 0f)).adExpireTime = 5f;
		Add<SfVungleConfig>(Make("SfVungleConfig", root.transform, 0f, 0f, 0f));
		SfTeldanexAdsConfig ads = Add<SfTeldanexAdsConfig>(Make("SfTeldanexAdsConfig", root.transform, 0f, 0f, 0f));
		// The ad root holds a single Ad object whose GUITexture sits at viewport centre (0.5,
		// 0.5); LsAdHandler on it plays the GIF frames into that texture.
		ads.adRoot = Make("AdRoot", ads.transform, 0f, 0f, 0f);
		GameObject adObject = Make("Ad", ads.adRoot.transform, 0.5f, 0.5f, 0f);
		ads.adTexture = Add<GUITexture>(adObject);
		Add<LsAdHandler>(adObject);
		// The root starts inactive; LsAdHandler deactivates it again after a tap on the ad, and
		// Program's state command reports activeSelf as whether an ad is showing.
		ads.adRoot.SetActive(false);

		// Coins is consumable and takes its own ids on Google Play and the Nokia store through the
		// overrides; NoAds keeps the defaults, not consumable and with no overrides.
		SfPurchase coins = Add<SfPurchase>(Make("Coins", root.transform, 0f, 0f, 0f));
		coins._id = "coins";
		coins._consumable = true;
		coins._googlePlay._override = true;
		coins._googlePlay._id = "gp.coins";
		coins._nokiaAppStore._override = true;
		coins._nokiaAppStore._id = "nokia.coins";
		Add<SfPurchase>(Make("NoAds", root.transform, 0f, 0f, 0f))._id = "noads";
		// ExtraLife is a virtual good, not a purchase; Program's state command reads its balance
		// from PlayerPrefs under sf-vg- plus this id.
		Add<SfVirtualGood>(Make("ExtraLife", root.transform, 0f, 0f, 0f))._id = "extralife";
	}

	/// <summary>
	/// Same cameras and managers as the menu, but with no Sparrow check and a single help text in
	/// place of buttons.
	/// </summary>
	static void BuildTutorial()
	{
		Transform gui = Cameras("Background");
		Managers(false, false);
		TutorialMenu tutorial = Add<TutorialMenu>(Make("Tutorial", gui, 0f, 0f, 11f));
		tutorial.textHelp = Text("Help", tutorial.transform, 0f, 0f, "Right half: top jumps, bottom slides. Left half: fire and ice. Pass hazards of your element.");
	}

	static void BuildGame()
	{
		Transform gui = Cameras("Background");
		// Found by the tag Cameras just gave it, so this lookup depends on Cameras running first.
		Transform background = GameObject.FindGameObjectWithTag("Background").transform;
		// Two parallax layers at depths 8 and 5; the far one is one 40 by 10 sprite, the near one
		// holds the hill tiles.
		ParallaxScroller far = Add<ParallaxScroller>(Make("Far", background, 0f, 2f, 8f));
		Sprite(far.gameObject, 40f, 10f);
		ParallaxScroller near = Add<ParallaxScroller>(Make("Near", background, 0f, 0f, 5f));
		near.alignChildren = true;
		// Two 20-wide hills at x -4 and 16 abut: the first spans -14 to 6, the second 6 to 26, and
		// alignChildren is set on their scroller.
		for (int i = 0; i < 2; i++)
		{
			GameObject tile = Make("Hill" + i, near.transform, -4f + 20f * i, 0f, 0f);
			Sprite(tile, 20f, 4f);
			Add<Rigidbody>(tile).useGravity = false;
		}
		// Every Rigidbody under the background, the hills included, has gravity off so the -40
		// from Register never pulls the scenery down.
		foreach (Rigidbody body in background.GetComponentsInChildren<Rigidbody>()) body.useGravity = false;

		GameManager game = Managers(true, true);
		// The player is built as a prefab and handed to GameManager rather than placed in the
		// scene.
		game.playerPrefab = MakePlayer();
		Add<InputManager>(game.gameObject);
		// PlatformManager gets two prefabs: Flat with a solid floor and Gap with a hole from x 1
		// to 3.
		PlatformManager platforms = Add<PlatformManager>(game.gameObject);
		platforms.platformPrefabs = new List<Platform> { MakePlatform("Flat", 0f, 0f), MakePlatform("Gap", 1f, 3f) };
		GameObject score = Make("ScoreManager", game.transform, 0f, 0f, 0f);
		Add<ScoreManager>(score);
		// ScoreManager lives on a child of the GameManager object and starts inactive.
		score.SetActive(false);

		InstructionsMenu instructions = Add<InstructionsMenu>(Make("Instructions", gui, 0f, 0f, 11f));
		// The whole screen is the start button: FadeOut switches its collider off with the run's start.
		instructions.buttonStart = Add<Button>(instructions.gameObject);
		instructions.GetComponent<BoxCollider>().size = new Vector3(20f, 12f, 1f);
		// The panel sits half a unit behind the indicators; jump and slide cover the right half
		// top and bottom, the transform indicator the left half, with the small fire and ice icons
		// over it.
		instructions.background = Faded(Make("Panel", instructions.transform, 0f, 0f, 0.5f), 16f, 10f);
		instructions.indicatorJump = Faded(Make("IndicatorJump", instructions.transform, 4f, 2.5f, 0f), 8f, 5f);
		instructions.indicatorSlide = Faded(Make("IndicatorSlide", instructions.transform, 4f, -2.5f, 0f), 8f, 5f);
		instructions.indicatorTransform = Faded(Make("IndicatorTransform", instructions.transform, -4f, 0f, 0f), 8f, 10f);
		instructions.indicatorFire = Faded(Make("IndicatorFire", instructions.transform, -5f, 1f, 0f), 1f, 1f);
		instructions.indicatorIce = Faded(Make("IndicatorIce", instructions.transform, -3f, 1f, 0f), 1f, 1f);
		Faded(Text("HowTo", instructions.transform, 0f, 3.5f, "Top right jumps, bottom right slides, left half switches fire and ice. Tap to start").gameObject, 0f, 0f);
		// Off until GameManager shows it, which it does on the first run only.
		instructions.gameObject.SetActive(false);

		GameObject hud = Make("Hud", gui, 0f, 0f, 11f);
		Add<Hud>(hud).textScore = Text("Score", hud.transform, -6f, 4f, "0");
		// The HUD and the game-over menu start inactive like the instructions; Program's state
		// command finds the HUD through Singleton<Hud>.
		hud.SetActive(false);

		GameObject over = Make("GameOver", gui, 0f, 0f, 11f);
		GameOverMenu menu = Add<GameOverMenu>(over);
		menu.textHighscore = Text("Highscore", over.transform, 0f, 3f, "0");
		menu.textDeathReason = Text("DeathReason", over.transform, 0f, 2f, "");
		menu.buttonRetry = MakeButton("Retry", over.transform, 0f, 0f);
		menu.buttonMenu = MakeButton("Menu", over.transform, 0f, -1.5f);
		over.SetActive(false);

		Placement("SfAd GameOver", "gameover", SfAd.AdType.FullScreen, "lsf", "mbrix");
	}

	/// <summary>An instructions element that fades in and out with the menu.</summary>
	static GameObject Faded(GameObject go, float width, float height)
	{
		// A zero width marks a text, which draws itself, so only the Fader is added, as for HowTo.
		if (width > 0f) Sprite(go, width, height);
		Add<Fader>(go);
		return go;
	}

	static Player MakePlayer()
	{
		GameObject go = new GameObject("Player");
		// Tagged Player and on layer 8, with a 1 by 2 box collider matching its 1 by 2 sprite.
		go.tag = "Player";
		go.layer = 8;
		Add<Rigidbody>(go);
		Add<BoxCollider>(go).size = new Vector3(1f, 2f, 1f);
		Add<Animator>(go);
		Add<AudioSource>(go);
		Sprite(go, 1f, 2f);
		Player player = Add<Player>(go);
		player.jumpVelocity = 12f;
		player.soundJump = new AudioClip("jump");
		player.soundDieFire = new AudioClip("die-fire");
		player.soundDieIce = new AudioClip("die-ice");
		// The particle systems and both transformation sprites are children, so they move with the
		// player.
		player.particleFire = Add<ParticleSystem>(Make("ParticleFire", go.transform, 0f, 0f, 0f));
		player.particleIce = Add<ParticleSystem>(Make("ParticleIce", go.transform, 0f, 0f, 0f));
		player.transformationFire = Transformation("TransformationFire", go.transform);
		player.transformationIce = Transformation("TransformationIce", go.transform);
		// Called last, once every component and field above is set.
		Engine.MakePrefab(go);
		return player;
	}

	/// <summary>The transformation's controller: "Transform" ends with the element switch, then back to idle.</summary>
	static SpriteRenderer Transformation(string name, Transform player)
	{
		GameObject go = Make(name, player, 0f, 0f, 0f);
		Animator animator = Add<Animator>(go);
		animator.AddState("Transform", 0.5f, "SwitchElementalType", "Idle");
		// Idle is played first, so the object rests until Transform is triggered.
		animator.Play("Idle");
		Add<TransformEventHandler>(go);
		// Returns the sprite renderer, which the player keeps as transformationFire or
		// transformationIce.
		return Sprite(go, 1f, 2f);
	}

	/// <summary>A 12-unit platform whose top is at y -1; "Gap" has a hole from gapStart to gapEnd.</summary>
	static Platform MakePlatform(string name, float gapStart, float gapEnd)
	{
		GameObject go = new GameObject(name);
		// The platform centre is at y -1.5 and its blocks are 1 high at local y 0, so their top
		// lands at -1.
		go.transform.position = new Vector3(0f, -1.5f, 0f);
		Platform platform = Add<Platform>(go);
		platform.size = new Vector2(12f, 1f);
		platform.pickups = new List<GameObject>();
		platform.hazards = new List<GameObject>();
		// Only a real gap, end above start, splits the floor; Flat passes 0 and 0 and gets one
		// block from -6 to 6.
		if (gapEnd > gapStart)
		{
			// For Gap (1, 3): blocks from -6 to 1 (centre -2.5, width 7) and from 3 to 6 (centre
			// 4.5, width 3), and pickups are not spawned on a gapped platform.
			Block(go.transform, -6f, gapStart);
			Block(go.transform, gapEnd, 6f);
			platform.canSpawnPickup = false;
		}
		else Block(go.transform, -6f, 6f);
		// Every ElementalType gets one pickup and one hazard; the Fire pickup sits at x -3, every
		// other type's at x 3, and all hazards at x 5, y 2.
		foreach (ElementalType type in Enum.GetValues(typeof(ElementalType)))
		{
			GameObject pickup = Make("Pickup" + type, go.transform, type == ElementalType.Fire ? -3f : 3f, 1.5f, 0f);
			Add<Pickup>(pickup).elementalType = type;
			// The collider, body and renderer are read back after Pickup is added, then set up as
			// a kinematic trigger with a 1 by 1 blank sprite; the hazard below gets the same with
			// a box collider.
			pickup.GetComponent<SphereCollider>().isTrigger = true;
			pickup.GetComponent<Rigidbody>().isKinematic = true;
			pickup.GetComponent<SpriteRenderer>().sprite = new Sprite(pickup.name, 1f, 1f);
			platform.pickups.Add(pickup);

			GameObject hazard = Make("Hazard" + type, go.transform, 5f, 2f, 0f);
			Add<Hazard>(hazard).elementalType = type;
			hazard.GetComponent<BoxCollider>().isTrigger = true;
			hazard.GetComponent<Rigidbody>().isKinematic = true;
			hazard.GetComponent<SpriteRenderer>().sprite = new Sprite(hazard.name, 1f, 1f);
			platform.hazards.Add(hazard);
		}
		// Like the player, made a prefab only after every child is in place.
		Engine.MakePrefab(go);
		return platform;
	}

	static void Block(Transform platform, float from, float to)
	{
		// Centred between from and to and as wide as the span, in the platform's local space; -6
		// to 6 gives centre 0 and width 12.
		GameObject block = Make("Block", platform, (from + to) / 2f, 0f, 0f);
		Add<BoxCollider>(block).size = new Vector3(to - from, 1f, 1f);
		Sprite(block, to - from, 1f);
	}
}
