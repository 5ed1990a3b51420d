/*
 * Plays the game's scenes frame by frame through the Harness engine and checks what the player
 * would see: state names, speeds, scores and texts found by object name. Most tests go through
 * StartRun, which loads the game scene, trims the platform prefabs before the first frame so the
 * level is predictable, and dismisses the instructions. Until, Only and Wall then drive the run
 * and reshape the level. LeaderboardProbe, added to the HighScore object by Listen, records the
 * leaderboard messages; its list is static, so the constructor clears it before each test.
 */
using System.Collections.Generic;
using System.Linq;
using SpriteRunner.Entities;
using SpriteRunner.Entities.Player;
using SpriteRunner.GUI;
using SpriteRunner.Managers;
using SpriteRunner.Tools;
using UnityEngine;
using Xunit;

/// <summary>Stands for the sign-in service's object: records the leaderboard messages sent to "HighScore".</summary>
public class LeaderboardProbe : MonoBehaviour
{
	public static readonly List<string> calls = new List<string>();
	void Authenticate() { calls.Add("Authenticate"); }
	void SubmitScore(long score) { calls.Add("SubmitScore " + score); }
}

public class GameTests : Harness
{
	public GameTests() { LeaderboardProbe.calls.Clear(); }

	static GameManager Game { get { return Singleton<GameManager>.Instance; } }
	static Player Runner { get { return Game.Player; } }
	static Transform MainCamera { get { return GameObject.FindGameObjectWithTag("MainCamera").transform; } }
	/// <summary>
	/// The class name of the current state, such as Running, Jumping, Sliding, Falling or Dying.
	/// </summary>
	static string StateName { get { return Runner.stateMachine.CurrentState.GetType().Name; } }
	static string Text(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }
	/// <summary>
	/// Needs the HighScore object in the loaded scene; otherwise GameObject.Find gives null.
	/// </summary>
	static void Listen() { GameObject.Find("HighScore").AddComponent<LeaderboardProbe>(); }

	/// <summary>Before the platforms start: keeps only the named prefabs, and lifts their hazards out of reach unless asked.</summary>
	static void Trim(bool hazards, params string[] prefabNames)
	{
		// A fixed seed makes the random choices during the run repeat from run to run.
		Random.seed = 7;
		List<Platform> prefabs = Singleton<PlatformManager>.Instance.platformPrefabs;
		// The list belongs to the manager, so removing entries changes what this level spawns.
		prefabs.RemoveAll(p => !prefabNames.Contains(p.name));
		// Hazards are raised on the prefabs themselves, so each platform cloned from them has its
		// hazards 100 units up, far above the runner.
		if (!hazards) foreach (Platform p in prefabs) foreach (GameObject h in p.hazards) h.transform.localPosition += Vector3.up * 100f;
	}

	/// <summary>The instructions show on the first run only; a later run starts at once.</summary>
	static void StartRun(bool hazards, params string[] prefabNames)
	{
		Engine.LoadLevel("game");
		Trim(hazards, prefabNames);
		Engine.Step();
		if (GameObject.Find("Instructions") != null) Tap("Instructions");
		Engine.Step();
	}

	/// <summary>Plays frames until done, ten seconds at most.</summary>
	static void Until(System.Func<bool> done)
	{
		// Stops as soon as done is true. A condition that is never met simply ends at the cap
		// without failing.
		for (int frame = 0; frame < 600 && !done(); frame++) Engine.Step();
	}

	static void RunTo(float x) { Until(() => Runner.transform.position.x >= x); }

	/// <summary>Leaves active only the children that keep says, on every platform past the first.</summary>
	static void Only(System.Func<Platform, List<GameObject>> children, System.Func<GameObject, bool> keep)
	{
		// A platform at x 0 or less, which is the first one, has every such child switched off so
		// the start is clear. Later platforms keep a child only if keep accepts it.
		foreach (Platform platform in Engine.Live<Platform>())
			foreach (GameObject child in children(platform)) child.SetActive(platform.transform.position.x > 0 && keep(child));
	}

	static bool Fire(GameObject pickup) { return pickup.GetComponent<Pickup>().elementalType == ElementalType.Fire; }

	static void Wall(float x, float y, float width, float height)
	{
		// The wall is a box collider centred at (x, y), width by height, one unit deep.
		Engine.Build(() => { GameObject wall = new GameObject("Wall"); wall.transform.position = new Vector3(x, y, 0f); wall.AddComponent<BoxCollider>().size = new Vector3(width, height, 1f); });
	}

	[Fact]
	public void MenuShowsHighscoreKeepsSoundAndStartsTheGameASecondAfterAuthenticate()
	{
		PlayerPrefs.SetInt("highscore", 42);
		Boot();
		Assert.Equal("42", Text("Highscore"));
		Tap("Sound");
		Assert.Equal(0f, AudioListener.volume);
		// Volume is put back to 1 before the menu reloads, so the muted state seen next must come
		// from the saved setting.
		AudioListener.volume = 1f;
		Engine.LoadLevel("menu");
		Transform sound = GameObject.Find("Sound").transform;
		Assert.False(sound.FindChild("On").gameObject.activeSelf);
		Assert.True(sound.FindChild("Off").gameObject.activeSelf);
		Assert.Equal(0f, AudioListener.volume);
		Tap("Sound");
		Assert.True(sound.FindChild("On").gameObject.activeSelf);
		Assert.False(sound.FindChild("Off").gameObject.activeSelf);
		Assert.Equal(1f, AudioListener.volume);
		Assert.Equal(1, PlayerPrefs.GetInt("SoundEnabled"));
		Listen();
		Tap("Start");
		Assert.Equal(new[] { "Authenticate" }, LeaderboardProbe.calls);
		// Authenticate is sent at once. The game scene loads between 0.9 and 1.05 seconds later.
		Engine.Run(0.9f);
		Assert.Equal("menu", Application.loadedLevelName);
		Engine.Run(0.15f);
		Assert.Equal("game", Application.loadedLevelName);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void EscapeQuitsOnTheMenuAndGoesBackToItFromTutorialAndGame()
	{
		Boot();
		Tap("Tutorial");
		Assert.Equal("tutorial", Application.loadedLevelName);
		// Escape returns to the menu from the tutorial and from a run, and quits only from the
		// menu.
		Key(KeyCode.Escape, 0f);
		Assert.Equal("menu", Application.loadedLevelName);
		StartRun(true, "Flat", "Gap");
		Key(KeyCode.Escape, 0.2f);
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.False(Engine.quitRequested);
		Key(KeyCode.Escape, 0f);
		Assert.True(Engine.quitRequested);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void InstructionsHoldTheBackgroundStillUntilPlayStartsTheRun()
	{
		Engine.LoadLevel("game");
		Trim(false, "Flat");
		// After 0.15 seconds the panel is partly faded in; by 0.45 seconds it is fully in.
		Engine.Run(0.15f);
		Fader panel = GameObject.Find("Panel").GetComponent<Fader>();
		Assert.InRange(panel.Alpha, 0.2f, 0.8f);
		Engine.Run(0.3f);
		Assert.Equal(1f, panel.Alpha);
		ParallaxScroller far = GameObject.Find("Far").GetComponent<ParallaxScroller>(), near = GameObject.Find("Near").GetComponent<ParallaxScroller>();
		Assert.False(far.enabled || near.enabled);
		Assert.Equal(0f, far.transform.position.x);
		Assert.False(Singleton<Hud>.Instance.gameObject.activeSelf || Singleton<ScoreManager>.Instance.gameObject.activeSelf);
		Assert.Null(Runner);
		// Pickups are switched off so that none changes the multiplier checked after the tap.
		foreach (Pickup pickup in Engine.Live<Pickup>()) pickup.gameObject.SetActive(false);
		Tap("Instructions");
		Assert.Equal(1, Singleton<ScoreManager>.Instance.Multiplier);
		Assert.False(Singleton<InstructionsMenu>.Instance.GetComponent<BoxCollider>().enabled);
		Assert.True(Singleton<Hud>.Instance.gameObject.activeSelf && Singleton<ScoreManager>.Instance.gameObject.activeSelf);
		Assert.True(far.enabled && near.enabled);
		// With the game speed at 10, the far layer scrolls at 0.8 times it (8) and the near layer
		// at 0.5 times it (5).
		Assert.Equal(8f, far.speed);
		Assert.Equal(5f, near.speed);
		Assert.Equal(Vector3.zero, Runner.transform.position);
		Assert.Equal(0f, Engine.Live<Platform>()[0].transform.position.x);
		Engine.Run(0.35f);
		Assert.Equal(0f, panel.Alpha);
		// 0.35 seconds at speed 8 moves the far layer about 2.8 units, hence the range of 2.4 to
		// 3.2.
		Assert.InRange(far.transform.position.x, 2.4f, 3.2f);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void SpeedRisesEveryIntervalUntilTheRunEnds()
	{
		Engine.LoadLevel("game");
		Trim(false, "Flat");
		Game.speedIncreaseInterval = 0.5f;
		Game.speedIncrease = 2f;
		Engine.Step();
		Tap("Instructions");
		// With a 0.5 second interval and a step of 2, the speed is still 10 at 0.45 s, 12 at 0.55
		// s and 14 at 1.05 s.
		Engine.Run(0.45f);
		Assert.Equal(10f, Game.speed);
		Engine.Run(0.1f);
		Assert.Equal(12f, Game.speed);
		Engine.Run(0.5f);
		Assert.Equal(14f, Game.speed);
		// The far layer follows at 0.8 × 14 = 11.2, and the camera moves at the game speed.
		Assert.Equal(11.2f, GameObject.Find("Far").GetComponent<ParallaxScroller>().speed, 4);
		Assert.Equal(14f, MainCamera.rigidbody.velocity.x);
		Runner.Die(PlayerDeathCause.Fell);
		Engine.Run(1f);
		Assert.Equal(14f, Game.speed);
	}

	/// <summary>Holds the key that long, then plays until the player runs again; gives the top of the jump.</summary>
	static float Jump(float seconds)
	{
		float top = 0f, time = 0f;
		Input.SetKey(KeyCode.Space, true);
		do
		{
			Engine.Step();
			time += Engine.frameTime;
			// With seconds set to 0, the key is let go after the first frame, which gives the
			// shortest jump.
			if (time >= seconds) Input.SetKey(KeyCode.Space, false);
			top = Mathf.Max(top, Runner.transform.position.y);
		} while ((time < 0.1f || StateName != "Running") && time < 3f);
		return top;
	}

	[Fact]
	public void KeysMakeThePlayerRunJumpHigherWhileHeldAndSlide()
	{
		StartRun(false, "Flat");
		Assert.Equal("Running", StateName);
		Assert.Equal(0f, Runner.transform.position.y, 2);
		// A tapped jump must reach 1 to 2.5 units, and a 0.25 second hold must go more than half a
		// unit higher.
		float tapped = Jump(0f), held = Jump(0.25f);
		Assert.InRange(tapped, 1f, 2.5f);
		Assert.True(held > tapped + 0.5f, held + " " + tapped);
		Assert.Equal("Running", StateName);
		Input.SetKey(KeyCode.UpArrow, true);
		Engine.Run(0.5f);
		Assert.Equal("Jumping", StateName);
		Engine.Run(2.5f);
		Assert.Equal("Running", StateName);
		Input.SetKey(KeyCode.UpArrow, false);
		BoxCollider box = Runner.GetComponent<BoxCollider>();
		Input.SetKey(KeyCode.DownArrow, true);
		Engine.Run(0.3f);
		Assert.Equal("Sliding", StateName);
		// Sliding shrinks the box from 2 to 1 high and moves its centre from 0 to -0.5, so the
		// bottom stays at -1 in both cases.
		Assert.Equal(new Vector3(1f, 1f, 1f), box.size);
		Assert.Equal(-0.5f, box.center.y);
		Input.SetKey(KeyCode.DownArrow, false);
		Engine.Run(0.05f);
		Assert.Equal("Running", StateName);
		Assert.Equal(new Vector3(1f, 2f, 1f), box.size);
		Assert.Equal(0f, box.center.y);
	}

	[Fact]
	public void TouchZonesJumpSlideWhileHeldAndSwitch()
	{
		StartRun(false, "Flat");
		// Touches are given in pixels. At x 600, a touch at y 400 jumps and a touch held at y 100
		// slides; at x 200, y 240 starts a switch without leaving Running.
		Input.SetTouch(new Vector2(600f, 400f));
		Engine.Step();
		Assert.Equal("Jumping", StateName);
		Input.SetTouch(null);
		Engine.Run(1f);
		Assert.Equal("Running", StateName);
		Input.SetTouch(new Vector2(600f, 100f));
		Engine.Run(0.3f);
		Assert.Equal("Sliding", StateName);
		Input.SetTouch(null);
		Engine.Run(0.05f);
		Assert.Equal("Running", StateName);
		Assert.False(Runner.IsTransforming());
		Input.SetTouch(new Vector2(200f, 240f));
		Engine.Step();
		Assert.True(Runner.IsTransforming());
		Assert.Equal("Running", StateName);
	}

	[Fact]
	public void SlideStandsUpOnlyWhenReleasedWithMoreThanTwoUnitsAbove()
	{
		StartRun(false, "Flat");
		float x = Runner.transform.position.x;
		// The first wall spans x - 1 to x + 6 with its bottom at 1.5; the second spans x + 6 to x
		// + 16 with its bottom at 2.5. The runner stays down under the first, with 1.5 units of
		// room, and stands under the second, with 2.5.
		Wall(x + 2.5f, 2f, 7f, 1f);
		Wall(x + 11f, 3f, 10f, 1f);
		Key(KeyCode.DownArrow, 0f);
		RunTo(x + 5f);
		Assert.Equal("Sliding", StateName);
		RunTo(x + 8f);
		Assert.Equal("Running", StateName);
	}

	[Fact]
	public void PlayerCatchesUpBehindTheMiddleOfTheViewAndSlowsDownAheadOfIt()
	{
		StartRun(false, "Flat");
		Player player = Runner;
		// Three units left of the view's middle the runner catches up at 1.5 × 10 = 15; three
		// units right of it, the runner slows to 10 / 1.5.
		player.transform.position = MainCamera.position + new Vector3(-3f, -2f, 10f);
		Engine.Step();
		Assert.Equal(15f, player.rigidbody.velocity.x);
		player.transform.position = MainCamera.position + new Vector3(3f, -2f, 10f);
		Engine.Step();
		Assert.Equal(10f / 1.5f, player.rigidbody.velocity.x, 4);
		Engine.Run(1f);
		Assert.Equal(10f, player.rigidbody.velocity.x);
		// After a second the runner is back at the game speed, just left of the view's middle.
		Assert.InRange(MainCamera.GetComponent<Camera>().WorldToViewportPoint(player.transform.position).x, 0.49f, 0.5f);
	}

	[Fact]
	public void SwitchTakesEffectAtTheEndOfTheTransformationAndIgnoresASwitchMeanwhile()
	{
		StartRun(false, "Flat");
		Player player = Runner;
		Assert.True(player.particleFire.isPlaying);
		Key(KeyCode.LeftArrow, 0f);
		Assert.True(player.IsTransforming());
		// A switch pressed 0.2 seconds into the transformation is ignored. The new element is not
		// yet set at 0.3 seconds but is by 0.45.
		Engine.Run(0.2f);
		Key(KeyCode.RightArrow, 0f);
		Engine.Run(0.1f);
		Assert.Equal(ElementalType.Fire, player.ElementalType);
		Engine.Run(0.15f);
		Assert.Equal(ElementalType.Ice, player.ElementalType);
		Assert.False(player.IsTransforming());
		Assert.True(player.particleIce.isPlaying && !player.particleFire.isPlaying);
		// Animator layer 1 has weight 1 while Ice and 0 while Fire.
		Assert.Equal(1f, player.animator.GetLayerWeight(1));
		Key(KeyCode.RightArrow, 0f);
		Engine.Run(0.5f);
		Assert.Equal(ElementalType.Fire, player.ElementalType);
		Assert.True(player.particleFire.isPlaying && !player.particleIce.isPlaying);
		Assert.Equal(0f, player.animator.GetLayerWeight(1));
	}

	/// <summary>Runs as that element at hazards of the other given one (none on the first platform), until death or x 20.</summary>
	static Player RunAtHazards(ElementalType self, ElementalType hazard)
	{
		StartRun(true, "Flat");
		Only(p => p.hazards, h => h.GetComponent<Hazard>().elementalType == hazard);
		if (self == ElementalType.Ice) Key(KeyCode.LeftArrow, 0f);
		Player player = Runner;
		Until(() => player.IsDead || player.transform.position.x >= 20f);
		return player;
	}

	[Fact]
	public void HazardOfTheOtherElementKillsThroughDyingAndOfTheSameIsPassed()
	{
		Assert.False(RunAtHazards(ElementalType.Fire, ElementalType.Fire).IsDead);
		Assert.False(RunAtHazards(ElementalType.Ice, ElementalType.Ice).IsDead);
		// Ice running into fire hazards melts. The death reason shows by 2.6 seconds after the
		// death is detected.
		Assert.Equal(PlayerDeathCause.Melted, RunAtHazards(ElementalType.Ice, ElementalType.Fire).DeathCause);
		Assert.Equal("Dying", StateName);
		Engine.Run(2.6f);
		Assert.Equal("You melted!", Text("DeathReason"));
		Player player = RunAtHazards(ElementalType.Fire, ElementalType.Ice);
		Assert.Equal(PlayerDeathCause.Extinguished, player.DeathCause);
		Assert.Equal("Dying", StateName);
		// The HUD score is frozen while the runner is dying. The player object is destroyed
		// between 1.9 and 2.1 seconds after the death, which the object's bool conversion reveals.
		string score = Singleton<Hud>.Instance.textScore.text;
		Engine.Run(1.9f);
		Assert.True(player);
		Assert.Equal(score, Singleton<Hud>.Instance.textScore.text);
		Engine.Run(0.2f);
		Assert.False(player);
		Engine.Run(0.5f);
		Assert.Equal("You were extinguished!", Text("DeathReason"));
	}

	[Fact]
	public void PickupOfTheOwnElementRaisesTheMultiplierOnceAndOneRunPastResetsIt()
	{
		StartRun(false, "Flat");
		Only(p => p.pickups, Fire);
		ScoreManager score = Singleton<ScoreManager>.Instance;
		RunTo(10f);
		// Each fire pickup passed while Fire raises the multiplier by one: to 2 by x 10 and to 3
		// by x 22.
		Assert.Equal(2, score.Multiplier);
		RunTo(22f);
		Assert.Equal(3, score.Multiplier);
		Key(KeyCode.LeftArrow, 0f);
		// As Ice, passing the fire pickup between x 33.8 and 34.2 resets the multiplier to 1.
		RunTo(33.8f);
		Assert.Equal(3, score.Multiplier);
		RunTo(34.2f);
		Assert.Equal(1, score.Multiplier);
	}

	[Fact]
	public void ScoreGrowsWithTheDistanceTimesTheMultiplierOnTheHud()
	{
		StartRun(false, "Flat");
		Only(p => p.pickups, Fire);
		RunTo(7f);
		Assert.InRange(int.Parse(Singleton<Hud>.Instance.textScore.text), 6, 7);
		RunTo(10f);
		float x = Runner.transform.position.x;
		int before = int.Parse(Singleton<Hud>.Instance.textScore.text);
		RunTo(18f);
		// Past the first pickup the multiplier is 2, so the score grows by twice the distance run,
		// within 1 either way.
		Assert.InRange(int.Parse(Singleton<Hud>.Instance.textScore.text), before + 2 * (Runner.transform.position.x - x) - 1, before + 2 * (Runner.transform.position.x - x) + 1);
	}

	[Fact]
	public void HighscoreIsSavedOnlyWhenBeaten()
	{
		foreach (int stored in new[] { 5, 1000 })
		{
			PlayerPrefs.SetInt("highscore", stored);
			StartRun(false, "Flat");
			RunTo(10f);
			Runner.Die(PlayerDeathCause.Fell);
			Engine.Run(0.6f);
			// The saved highscore is the larger of the stored value and this run's score, so one
			// check covers both stored values.
			int best = System.Math.Max(stored, int.Parse(Singleton<Hud>.Instance.textScore.text));
			Assert.Equal(best, PlayerPrefs.GetInt("highscore"));
			Assert.Equal(best.ToString(), Text("Highscore"));
		}
	}

	static void AssertLevel()
	{
		List<Platform> platforms = Engine.Live<Platform>().OrderBy(p => p.transform.position.x).ToList();
		// Neighbouring platforms are exactly 12 apart. The first is at most 36.5 behind the
		// camera, and the far end of the last (its x + 6) is 40 to 52 ahead.
		for (int i = 1; i < platforms.Count; i++) Assert.Equal(platforms[i - 1].transform.position.x + 12f, platforms[i].transform.position.x, 3);
		Assert.InRange(platforms[0].transform.position.x, MainCamera.position.x - 36.5f, MainCamera.position.x);
		Assert.InRange(platforms.Last().transform.position.x + 6f, MainCamera.position.x + 40f, MainCamera.position.x + 52f);
		foreach (Platform p in platforms)
		{
			Assert.Equal(1, p.hazards.Count(h => h.activeSelf));
			// Each platform has exactly one active hazard, and one active pickup only when
			// canSpawnPickup is set. The h check skips destroyed pickups.
			Assert.Equal(p.canSpawnPickup ? 1 : 0, p.pickups.Count(h => h && h.activeSelf));
		}
	}

	[Fact]
	public void PlatformsComeEndToEndAheadOfTheCameraAndAreReplacedWhenFarBehind()
	{
		StartRun(true, "Flat", "Gap");
		Platform first = Engine.Live<Platform>()[0];
		Assert.Equal(0f, first.transform.position.x);
		AssertLevel();
		MainCamera.position = new Vector3(35.5f, 2f, -10f);
		Engine.Step();
		// The first platform survives with the camera 35.5 ahead of it and is gone at 36.5.
		Assert.True(first);
		MainCamera.position = new Vector3(36.5f, 2f, -10f);
		Engine.Step();
		Assert.False(first);
		AssertLevel();
		MainCamera.position = new Vector3(200f, 2f, -10f);
		// After the camera jumps to x 200, the level is rebuilt around it. With seed 7, both
		// prefabs and both elements of hazard and pickup appear.
		Engine.Run(0.1f);
		AssertLevel();
		List<Platform> platforms = Engine.Live<Platform>();
		Assert.Equal(new[] { "Flat(Clone)", "Gap(Clone)" }, platforms.Select(p => p.name).Distinct().OrderBy(n => n));
		Assert.Equal(2, platforms.SelectMany(p => p.hazards).Where(h => h.activeSelf).Select(h => h.GetComponent<Hazard>().elementalType).Distinct().Count());
		Assert.Equal(2, platforms.SelectMany(p => p.pickups).Where(h => h.activeSelf).Select(h => h.GetComponent<Pickup>().elementalType).Distinct().Count());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void RunningOffAnEdgeFallsAndHalfASecondLaterTheGameOverMenuShows()
	{
		Boot();
		Tap("Start");
		Until(() => Application.loadedLevelName == "game");
		// Only the Gap prefab is kept, so the runner is falling by x 1.
		Trim(false, "Gap");
		Listen();
		Engine.Step();
		Tap("Instructions");
		RunTo(1f);
		Engine.Step();
		Assert.Equal("Falling", StateName);
		Player player = Runner;
		Until(() => player.IsDead);
		Assert.Equal(PlayerDeathCause.Fell, player.DeathCause);
		// The game over menu is not shown 0.4 seconds after the death but is by 0.55.
		Engine.Run(0.4f);
		Assert.Null(GameObject.Find("GameOver"));
		Engine.Run(0.15f);
		Assert.Equal("You fell to your death!", Text("DeathReason"));
		string best = PlayerPrefs.GetInt("highscore").ToString();
		Assert.Equal(best, Text("Highscore"));
		// The probe receives one SubmitScore with the saved highscore, and the ad request is
		// logged.
		Assert.Equal(new[] { "SubmitScore " + best }, LeaderboardProbe.calls);
		Assert.True(Logged("Sparrow: gameover: ShowAd"));
		Tap("Retry");
		Assert.Equal("game", Application.loadedLevelName);
		Engine.Step();
		Runner.Die(PlayerDeathCause.Fell);
		Engine.Run(0.6f);
		Tap("Menu");
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void BlockedPlayerDiesTooSlowThirteenBehindTheCamera()
	{
		StartRun(false, "Flat");
		// A wall one unit wide and four high at x 3 stops the runner while the camera moves on.
		Wall(3f, 0f, 1f, 4f);
		Player player = Runner;
		float behind = 0f;
		Until(() =>
		{
			if (player.IsDead) return true;
			// behind keeps the gap from the last frame before death, which must be 12.8 to 13
			// units.
			behind = MainCamera.position.x - player.transform.position.x;
			return false;
		});
		Assert.Equal(PlayerDeathCause.TooSlow, player.DeathCause);
		Assert.InRange(behind, 12.8f, 13f);
		Engine.Run(0.55f);
		Assert.Equal("You were too slow!", Text("DeathReason"));
	}
}
