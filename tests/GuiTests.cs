/*
 * Drives GUI components, menu flow, scrolling layers, physics callbacks and the state machine
 * through the test engine. Each test builds a scene inside Engine.Build or loads a level, advances
 * simulated time with Engine.Run or Engine.Step, then checks positions, alpha values, sprites or
 * an event log. Input reaches components only through Input.SetTouch and Input.SetKey followed by
 * a step, so every input helper pairs each change with a frame. Each test inherits Harness, whose
 * constructor resets the engine and the statics first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpriteRunner.GUI;
using SpriteRunner.GUI.Components;
using SpriteRunner.GUI.Components.MessageDisplay;
using SpriteRunner.GUI.Font;
using SpriteRunner.Managers;
using SpriteRunner.Tools;
using UnityEngine;
using Xunit;
using Fsm = SpriteRunner.Tools.StateMachine;

public class GuiTests : Harness
{
	/// <summary>
	/// Position is set after parenting and is world space, so x, y and z are world coordinates
	/// whatever the parent's placement. A null parent gives a root object.
	/// </summary>
	static GameObject Make(string name, Transform parent, float x, float y, float z = 0f)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// Each call makes a new unparented object named name and returns the T component added to it.
	/// </summary>
	static T Add<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

	/// <summary>
	/// Tagged MainCamera so lookups of the main camera by tag find it. It sits at z −10, ten units
	/// in front of the z = 0 plane where the tests place their objects.
	/// </summary>
	static GameObject Camera()
	{
		GameObject camera = Make("Camera", null, 0f, 0f, -10f);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		return camera;
	}

	[Fact]
	public void MenuButtonsAnswerTaps()
	{
		Boot();
		// Tapping Sound swaps the On child for Off and mutes the listener.
		Tap("Sound");
		Assert.Null(GameObject.Find("On"));
		Assert.NotNull(GameObject.Find("Off"));
		Assert.Equal(0f, AudioListener.volume);
		// The level change is deferred: right after the tap the level is still menu, and the game
		// level only appears after a second of simulated time.
		Tap("Start");
		Assert.Equal("menu", Application.loadedLevelName);
		Engine.Run(1f);
		Assert.Equal("game", Application.loadedLevelName);
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// Each entry is one frame's touch state, and null means no finger down. For example (p, p,
	/// null) holds a touch for two frames and then lifts.
	/// </summary>
	static void Touches(params Vector2?[] points)
	{
		foreach (Vector2? point in points)
		{
			Input.SetTouch(point);
			Engine.Step();
		}
	}

	[Fact]
	public void TouchPressesAButtonAndReleasesWhereverItEnds()
	{
		Button button = null;
		Engine.Build(() =>
		{
			GameObject camera = Camera();
			camera.AddComponent<GuiManager>();
			button = Make("Button", camera.transform, 0f, 0f).AddComponent<Button>();
		});
		string events = "";
		button.onPressedDown += sender => events += "down ";
		button.onPressedUp += sender => events += "up ";
		button.onClicked += sender => events += "click";
		// (400, 240) is the centre of the 800 by 480 screen that the ad request reports, where the
		// button sits in front of the camera; (20, 20) falls on nothing.
		Vector2 onButton = new Vector2(400f, 240f), empty = new Vector2(20f, 20f);
		// Three frames held on the button give a single pressed-down event: down fires on first
		// contact, not on every frame.
		Touches(onButton, onButton, onButton);
		Assert.Equal("down ", events);
		// Sliding off the button and lifting still gives up and click, so the release goes to the
		// button that was pressed, wherever the finger ends.
		Touches(empty, null);
		Assert.Equal("down up click", events);
		// A touch that starts on empty space and slides onto the button fires nothing, because no
		// press began on it.
		Touches(empty, onButton, null);
		Assert.Equal("down up click", events);
	}

	[Fact]
	public void ButtonSwitchesObjectsThroughGuiAnimation()
	{
		Button button = null, other = null;
		GuiAnimation leaving = null, entering = null;
		Engine.Build(() =>
		{
			button = Add<Button>("Button");
			other = Add<Button>("Other");
			// Plain has no GuiAnimation, so disabling it has no leave clip to wait for.
			other.objectDisable = new GameObject("Plain");
			leaving = Add<GuiAnimation>("Leaving");
			leaving.leaveAnimation = new AnimationClip { length = 0.5f };
			entering = Add<GuiAnimation>("Entering");
			entering.enterAnimation = new AnimationClip { length = 0.5f };
			entering.animationSpeed = 2f;
			entering.gameObject.SetActive(false);
			button.objectDisable = leaving.gameObject;
			button.objectEnable = entering.gameObject;
		});
		int entered = 0, left = 0;
		entering.onEnterAnimationFinished = () => entered++;
		leaving.onLeaveAnimationFinished = () => left++;
		// button starts the leave clip on Leaving and the enter clip on Entering. other switches
		// Plain off at once.
		button.Click();
		other.Click();
		Assert.False(other.objectDisable.activeSelf);
		// The entering object is activated immediately so that its enter clip can play.
		Assert.True(entering.gameObject.activeSelf);
		Assert.True(entering.animation.IsPlaying("enable"));
		Assert.True(leaving.animation.IsPlaying("disable"));
		// The 0.5 s enter clip at speed 2 should end at 0.25 s: it has not finished by 0.2 s and
		// has finished by 0.3 s.
		Engine.Run(0.2f);
		Assert.Equal(0, entered);
		Engine.Run(0.1f);
		Assert.Equal(1, entered);
		// With no speed set, the 0.5 s leave clip keeps Leaving active at 0.3 s. Leaving is only
		// deactivated, and its callback fired once, by 0.55 s.
		Assert.True(leaving.gameObject.activeSelf);
		Engine.Run(0.25f);
		Assert.False(leaving.gameObject.activeSelf);
		Assert.Equal(1, left);
	}

	[Fact]
	public void InstructionsFadeInThenOutWhenPlayIsTapped()
	{
		Engine.LoadLevel("game");
		// Two frames after the load, the instructions panel is fully transparent. It is opaque
		// within another 0.4 s and transparent again 0.4 s after Instructions is tapped.
		Engine.Run(2 * Engine.frameTime);
		Material panel = GameObject.Find("Panel").GetComponent<SpriteRenderer>().material;
		Assert.Equal(0f, panel.color.a);
		Engine.Run(0.4f);
		Assert.Equal(1f, panel.color.a);
		Tap("Instructions");
		Engine.Run(0.4f);
		Assert.Equal(0f, panel.color.a);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void GuiComponentAlignsAnchorsAndFollowsItsCamera()
	{
		GuiComponent row = null, anchored = null, placed = null;
		Engine.Build(() =>
		{
			row = Add<GuiComponent>("Row");
			row.alignChildren = true;
			row.childrenSpacing = new Vector3(1.5f, 0f, 0f);
			// A is the first active child, so it keeps its own place at (5, 5). Each later active
			// child is laid one spacing to the right of the previous one.
			Make("A", row.transform, 5f, 5f);
			Make("B", row.transform, 0f, 0f);
			// Inactive C is skipped and left where it was made.
			Make("C", row.transform, 0f, 0f).SetActive(false);
			Make("D", row.transform, 0f, 0f);
			anchored = Add<GuiComponent>("Anchored");
			anchored.customAnchor = true;
			anchored.anchorPosition = new Vector2(0.5f, 0.5f);
			// The 4 by 2 box sprite is centred at x 1, so its bounds run from −1 to 3.
			Make("Box", anchored.transform, 1f, 0f).AddComponent<SpriteRenderer>().sprite = new Sprite("box", 4f, 2f);
			placed = Make("Placed", Camera().transform, 0f, 0f).AddComponent<GuiComponent>();
			placed.useScreenPosition = true;
			// Viewport point (1, 0) at depth 10 from a camera at z −10 is the bottom-right corner
			// of the screen.
			placed.screenPosition = new Vector3(1f, 0f, 10f);
		});
		// Trace: A stays at 5,5; B goes to 5 + 1.5 = 6.5 at A's height; C stays at 0,0; D goes to
		// 6.5 + 1.5 = 8.
		Assert.Equal("5,5 6.5,5 0,0 8,5", string.Join(" ", row.transform.Cast<Transform>().Select(t => FormattableString.Invariant($"{t.position.x},{t.position.y}"))));
		// With anchor (0.5, 0.5) the component moves to the centre of its children's bounds, x 1.
		// The child keeps its world position, x 1.
		Assert.Equal(new Vector3(1f, 0f, 0f), anchored.transform.position);
		Assert.Equal(new Vector3(1f, 0f, 0f), anchored.transform.GetChild(0).position);
		// A half height of 5 on an 800 by 480 screen gives a half width of 5 × 800 / 480 ≈ 8.33,
		// and the bottom edge is at y −5.
		Assert.Equal(8.33f, placed.transform.position.x, 2);
		Assert.Equal(-5f, placed.transform.position.y, 3);
	}

	static string Digits(NumberVisualiser visualiser)
	{
		// Lists each child's sprite name and x position to at most two decimals, in invariant
		// culture so the decimal point does not depend on the machine's locale.
		return string.Join(" ", visualiser.transform.Cast<Transform>().Select(t => FormattableString.Invariant($"{t.GetComponent<SpriteRenderer>().sprite.name}@{t.position.x:0.##}")));
	}

	[Fact]
	public void NumberVisualiserLaysDigitsAndBarScales()
	{
		NumberVisualiser right = null, left = null, centre = null;
		Bar bar = null;
		Engine.Build(() =>
		{
			NumberFont font = Add<NumberFont>("Font");
			// Digit sprites are 1 wide and 2 tall, and each is named by its digit.
			font.numberSprites = Enumerable.Range(0, 10).Select(digit => new Sprite(digit.ToString(), 1f, 2f)).ToList();
			right = Add<NumberVisualiser>("Right");
			left = Add<NumberVisualiser>("Left");
			centre = Add<NumberVisualiser>("Centre");
			right.numberFont = left.numberFont = centre.numberFont = font;
			right.number = left.number = centre.number = 305;
			left.fontAlign = FontAlign.Left;
			centre.fontAlign = FontAlign.Center;
			bar = Add<Bar>("Bar");
			bar.GetComponent<SpriteRenderer>().sprite = new Sprite("bar", 2f, 1f);
			bar.maxBarSize = new Vector2(4f, 3f);
		});
		// The default alignment lays 305 most significant digit first from x 0.5, stepping 1.05:
		// the digit width 1 plus a 0.05 gap, giving 0.5, 1.55 and 2.6.
		Assert.Equal("3@0.5 0@1.55 5@2.6", Digits(right));
		// Left alignment starts with the last digit at −0.5 and steps leftward by the same 1.05.
		Assert.Equal("5@-0.5 0@-1.55 3@-2.6", Digits(left));
		// Centring puts the middle digit at 0, with its neighbours ±1.05 away.
		Assert.Equal("3@-1.05 0@0 5@1.05", Digits(centre));
		right.Number = 7;
		// Setting Number rebuilds the children: the three old digits are gone, and the single 7
		// sits where the first digit sat.
		Assert.Equal("7@0.5", Digits(right));
		// The initial scale stretches the 2 by 1 sprite to the full 4 by 3: 4 / 2 = 2 and 3 / 1 =
		// 3.
		Assert.Equal(new Vector3(2f, 3f, 1f), bar.transform.localScale);
		bar.Progress = 0.25f;
		// Progress 0.25 scales the width only: 4 × 0.25 / 2 = 0.5, while the height stays at 3.
		Assert.Equal(new Vector3(0.5f, 3f, 1f), bar.transform.localScale);
	}

	[Fact]
	public void MessageDisplayShowsMessagesOneAtATime()
	{
		MessageDisplay display = null;
		SpriteRenderer renderer = null;
		Engine.Build(() => display = (renderer = Add<SpriteRenderer>("Display")).gameObject.AddComponent<MessageDisplay>());
		Sprite first = new Sprite("first", 1f, 1f), second = new Sprite("second", 1f, 1f), pulse = new Sprite("pulse", 1f, 1f);
		// Messages queue. The pulse message does not take the renderer until the first message has
		// ended.
		display.ShowMessage(new Message(first, 0.2f, 0.4f, 0.5f));
		display.ShowMessage(new Message(pulse, 4f, 1.5f));
		// At 0.1 s the first sprite is part-faded, by 0.4 s it is opaque, and at 0.9 s it is
		// part-faded again on its way out.
		Engine.Run(0.1f);
		Assert.Same(first, renderer.sprite);
		Assert.InRange(renderer.color.a, 0.2f, 0.8f);
		Engine.Run(0.3f);
		Assert.Equal(1f, renderer.color.a);
		Engine.Run(0.5f);
		Assert.InRange(renderer.color.a, 0.2f, 0.8f);
		// By 1.75 s the renderer shows the pulse sprite, still mid-fade, and 0.3 s later it is
		// fully transparent.
		Engine.Run(0.85f);
		Assert.Same(pulse, renderer.sprite);
		Assert.InRange(renderer.color.a, 0.2f, 0.8f);
		Engine.Run(0.3f);
		Assert.Equal(0f, renderer.color.a);
		display.ShowSprite(first);
		display.ShowSprite(pulse);
		Engine.Run(1f);
		// ShowSpriteImmediate replaces whatever the queued ShowSprite calls were doing. second is
		// opaque after a second and still shown two seconds later.
		display.ShowSpriteImmediate(second);
		Engine.Run(1f);
		Assert.Equal(1f, renderer.color.a);
		Engine.Run(2f);
		Assert.Same(second, renderer.sprite);
		// A sprite queued after a message waits for the message to end: pulse is near full alpha
		// at 0.8 s, and first appears by 1.65 s.
		display.ShowMessage(new Message(pulse, 2f, 0.5f));
		display.ShowSprite(first);
		Engine.Run(0.8f);
		Assert.Same(pulse, renderer.sprite);
		Assert.InRange(renderer.color.a, 0.9f, 1f);
		Engine.Run(0.85f);
		Assert.Same(first, renderer.sprite);
	}

	[Fact]
	public void FaderFadesAfterItsDelayAndSwitchesOff()
	{
		Fader sprite = null, text = null, both = null;
		Engine.Build(() =>
		{
			sprite = Add<SpriteRenderer>("Sprite").gameObject.AddComponent<Fader>();
			// FadeOut waits fadeDelay before the alpha starts to drop, and the object is switched
			// off once the fade-out ends.
			sprite.fadeDelay = 0.5f;
			sprite.disableAfterFadeOut = true;
			MeshRenderer mesh = Add<MeshRenderer>("Text");
			mesh.material.color = new Color(1f, 1f, 1f, 0.6f);
			text = mesh.gameObject.AddComponent<Fader>();
			// useStartingAlpha makes the fade-in stop at the material's own alpha, 0.6, instead of
			// 1.
			text.useStartingAlpha = text.fadeInOnEnable = true;
			text.gameObject.SetActive(false);
			both = Add<SpriteRenderer>("Both").gameObject.AddComponent<Fader>();
			both.fadeInOnEnable = both.disableAfterFadeOut = true;
			both.gameObject.SetActive(false);
		});
		Material spriteMaterial = sprite.GetComponent<SpriteRenderer>().material, textMaterial = text.GetComponent<MeshRenderer>().material;
		sprite.FadeOut();
		text.gameObject.SetActive(true);
		both.gameObject.SetActive(true);
		Engine.Run(0.45f);
		// At 0.45 s the sprite is still inside its 0.5 s delay, so it is untouched. The text is
		// already fading in.
		Assert.Equal(1f, spriteMaterial.color.a);
		Assert.InRange(textMaterial.color.a, 0.2f, 0.4f);
		Engine.Run(0.55f);
		// At 1.0 s, 0.5 s past the delay, the sprite is about half faded and still active.
		Assert.InRange(spriteMaterial.color.a, 0.4f, 0.6f);
		Assert.True(sprite.gameObject.activeSelf);
		Engine.Run(0.55f);
		// By 1.55 s the text has reached its starting alpha of 0.6, and the sprite has reached 0
		// and been switched off.
		Assert.Equal(0.6f, textMaterial.color.a, 3);
		Assert.Equal(0f, spriteMaterial.color.a);
		Assert.False(sprite.gameObject.activeSelf);
		Assert.True(both.gameObject.activeSelf);
		both.FadeOut();
		Engine.Run(0.5f);
		// A FadeIn that starts halfway through a fade-out wins: the object stays active and ends
		// fully opaque, even though disableAfterFadeOut is set.
		both.FadeIn();
		Engine.Run(1.1f);
		Assert.True(both.gameObject.activeSelf);
		Assert.Equal(1f, both.Alpha);
	}

	[Fact]
	public void TextAreaCopiesLongStringWhenItChanges()
	{
		TextArea area = null;
		Engine.Build(() => area = Add<TextArea>("Area"));
		TextMesh mesh = area.GetComponent<TextMesh>();
		// longString is copied into the TextMesh on the next frame, and copied again each time it
		// changes.
		area.longString = "one\ntwo";
		Engine.Step();
		Assert.Equal("one\ntwo", mesh.text);
		area.longString = "three";
		Engine.Step();
		Assert.Equal("three", mesh.text);
	}

	[Fact]
	public void GameScrollsAndPlayerStatesFollowInput()
	{
		// Fixing the seed makes the game level's random choices repeat from run to run.
		UnityEngine.Random.seed = 1;
		Engine.LoadLevel("game");
		Engine.Run(0.5f);
		Tap("Instructions");
		Engine.Run(0.2f);
		Fsm.StateMachine machine = Singleton<GameManager>.Instance.Player.stateMachine;
		// Once the instructions are dismissed the player is Running, and holding the up arrow for
		// 0.1 s moves it to Jumping.
		Assert.Equal("Running", machine.CurrentState.ToString());
		Key(KeyCode.UpArrow, 0.1f);
		Assert.Equal("Jumping", machine.CurrentState.ToString());
		Transform hill0 = GameObject.Find("Hill0").transform, hill1 = GameObject.Find("Hill1").transform;
		Engine.Run(3f);
		// After 3 s of scrolling the two hills are expected 19.99 apart, with Hill0 to the right
		// of Hill1.
		Assert.Equal(19.99f, hill0.position.x - hill1.position.x, 3);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void ParallaxScrollerWrapsLayersToTheRight()
	{
		ParallaxScroller layer = null, scaled = null, tiles = null;
		Engine.Build(() =>
		{
			Camera();
			layer = Make("Layer", null, -5f, 1f).AddComponent<ParallaxScroller>();
			layer.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite("layer", 4f, 2f);
			scaled = Make("Scaled", null, -5f, 1f).AddComponent<ParallaxScroller>();
			scaled.transform.localScale = new Vector3(2f, 2f, 1f);
			scaled.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite("scaled", 4f, 2f);
			tiles = Make("Tiles", null, 0f, 0f).AddComponent<ParallaxScroller>();
			tiles.alignChildren = true;
			for (int i = 0; i < 2; i++)
			{
				GameObject tile = Make("Tile" + i, tiles.transform, -6f + 4f * i, 0f);
				tile.AddComponent<SpriteRenderer>().sprite = new Sprite("tile", 4f, 2f);
				tile.AddComponent<Rigidbody>();
			}
			// Negative speed moves the layers to the left.
			layer.speed = scaled.speed = tiles.speed = -10f;
			// Gravity is turned off so that the scroller's velocity alone moves the tile bodies.
			foreach (Rigidbody body in Engine.Live<Rigidbody>()) body.useGravity = false;
		});
		Transform tile0 = tiles.transform.GetChild(0), tile1 = tiles.transform.GetChild(1);
		Engine.Run(0.5f);
		// The scroller moves its layer by setting the rigidbody's x velocity to speed.
		Assert.Equal(-10f, layer.rigidbody.velocity.x);
		// The tiles start at −6 and −2, four apart. After 0.5 s the left tile has moved past the
		// left side and been placed 3.99 to the right of the other tile.
		Assert.Equal(3.99f, tile0.position.x - tile1.position.x, 3);
		Engine.Run(0.1f);
		// Starting at −5 and moving 10 per second, the layer has passed the left side by 0.6 s and
		// been moved out to the right, between 9 and 10.34.
		Assert.InRange(layer.transform.position.x, 9f, 10.34f);
		Engine.Run(0.3f);
		// Another 0.3 s later it is tile1's turn to wrap, and it lands just to the right of tile0.
		Assert.Equal(3.99f, tile1.position.x - tile0.position.x, 3);
		// The scaled layer is twice as wide, so it is expected to land further right than the
		// unscaled one.
		Assert.InRange(scaled.transform.position.x, 10f, 12.34f);
	}

	[Fact]
	public void ColliderCallbackHandsOnMessages()
	{
		ColliderCallback callback = null;
		Engine.Build(() =>
		{
			callback = Make("Mover", null, 0f, 0f).AddComponent<ColliderCallback>();
			// ColliderCallback's rigidbody is used directly to send the mover down at 6 per second
			// toward the wall 1.2 units below.
			callback.rigidbody.useGravity = false;
			callback.rigidbody.velocity = new Vector3(0f, -6f, 0f);
			Make("Wall", null, 0f, -1.2f).AddComponent<BoxCollider>();
			Make("Zone", null, 5f, 0f).AddComponent<BoxCollider>().isTrigger = true;
		});
		string calls = "";
		callback.onCollisionEnter = (source, collision) => calls += source.name + " hit " + collision.collider.name;
		callback.onTriggerEnter = (source, other) => calls += ", " + source.name + " entered " + other.name;
		callback.onTriggerExit = (source, other) => calls += ", " + source.name + " left " + other.name;
		Engine.Run(0.2f);
		// Moving the mover into the trigger zone and then 4 units past it produces one enter and
		// then one exit.
		callback.transform.position = new Vector3(5f, 0f, 0f);
		Engine.Run(0.1f);
		callback.transform.position = new Vector3(9f, 0f, 0f);
		Engine.Step();
		// Each callback receives the ColliderCallback's own object as its source, and the log
		// keeps the order the events happened in.
		Assert.Equal("Mover hit Wall, Mover entered Zone, Mover left Zone", calls);
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// Logs every call it receives, and reports a message as handled only when its name is "b".
	/// </summary>
	class Recorder : Fsm.State
	{
		public string name;
		public List<string> log;
		public override void Enter(MonoBehaviour entity) { log.Add("enter " + name); }
		public override void Update(MonoBehaviour entity) { log.Add("update " + name); }
		public override void Exit(MonoBehaviour entity) { log.Add("exit " + name); }
		public override bool OnMessage(Fsm.Message message) { log.Add(name + " " + message.messageType); return name == "b"; }
	}

	[Fact]
	public void StateMachineExitsBeforeEntering()
	{
		List<string> log = new List<string>();
		Fsm.Message hit = new Fsm.Message(null, null, Fsm.MessageType.CharacterHit);
		// A machine with no current state reports that it did not handle the message.
		Assert.False(new Fsm.StateMachine(null).HandleMessage(hit));
		Recorder a = new Recorder { name = "a", log = log }, b = new Recorder { name = "b", log = log };
		// Constructing with a state enters it, so "enter a" is logged before any update.
		Fsm.StateMachine machine = new Fsm.StateMachine(null, a);
		machine.Update();
		Assert.False(machine.HandleMessage(hit));
		// ChangeState calls Exit on the old state before Enter on the new one, and keeps the old
		// state as PrevState.
		machine.ChangeState(b);
		Assert.True(machine.HandleMessage(hit));
		Assert.Equal(new[] { "enter a", "update a", "a CharacterHit", "exit a", "enter b", "b CharacterHit" }, log);
		Assert.Same(a, machine.PrevState);
	}
}
