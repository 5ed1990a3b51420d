// The host: starts on "menu", then plays frames and input as typed on stdin, one command a line.
using System;
using System.Globalization;
using System.Linq;
using SpriteRunner.Entities.Player;
using SpriteRunner.GUI;
using SpriteRunner.Managers;
using SpriteRunner.Tools;
using UnityEngine;

/// <summary>
/// Drives the game from console commands: each command injects input or advances Engine frames,
/// then the loop reads the next line.
/// </summary>
public static class Program
{
	/// <summary>
	/// Kept across commands so state can still report the player after GameManager stops returning
	/// one; "(gone)" marks it destroyed.
	/// </summary>
	static Player lastPlayer;

	public static void Main()
	{
		// Levels are registered and the billing callbacks set before the first load, so any
		// billing outcome raised while the menu builds is printed.
		Levels.Register();
		SfLibBillerManager.onBillerReady = r => Console.WriteLine("[billing] ready: " + r);
		SfLibBillerManager.onPurchaseComplete = (id, receipt) => Console.WriteLine("[billing] purchase complete: " + id + " receipt " + receipt);
		SfLibBillerManager.onPurchaseFailed = id => Console.WriteLine("[billing] purchase failed: " + id);
		SfLibBillerManager.onPurchaseCancelled = id => Console.WriteLine("[billing] purchase cancelled: " + id);
		SfLibBillerManager.onPurchaseRefunded = id => Console.WriteLine("[billing] purchase refunded: " + id);
		SfLibBillerManager.onTransactionsRestored = ok => Console.WriteLine("[billing] transactions restored: " + ok);
		Engine.LoadLevel("menu");
		// One frame runs before any input is read.
		Engine.Step();

		string line;
		// Stops on the quit command or at the end of input.
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			// Only parse and lookup errors get the usage line: key with no name throws
			// IndexOutOfRangeException, an unknown key name ArgumentException, a bad number
			// FormatException; any other exception ends the program.
			try { Command(words); }
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				Console.WriteLine("? " + e.Message + " (commands: wait S, tap NAME, touch X Y [S], key NAME [S], state, buy ID, restore, quit)");
			}
		}
	}

	static float Seconds(string[] words, int index)
	{
		// A missing word reads as 0; invariant culture makes 0.5 parse the same on every locale.
		return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : 0f;
	}

	static void Hold(float seconds)
	{
		// The Step counts as one frame, so only the rest of the time goes to Run: holding 1 second
		// is one frame plus 1 minus frameTime.
		Engine.Step();
		Engine.Run(seconds - Engine.frameTime);
	}

	static void Command(string[] words)
	{
		switch (words[0])
		{
			case "wait": Engine.Run(Seconds(words, 1)); break;
			case "tap":
				// The rest of the line is joined back, so names with spaces such as Main Camera
				// resolve.
				Vector2? point = ScreenPoint(string.Join(" ", words.Skip(1)));
				if (point == null) { Console.WriteLine("? no active object named " + string.Join(" ", words.Skip(1))); return; }
				Touch(point.Value, 0f);
				break;
			case "touch": Touch(new Vector2(Seconds(words, 1), Seconds(words, 2)), Seconds(words, 3)); break;
			case "key":
				// Parsed ignoring case, so space and Space name the same key.
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
				Input.SetKey(key, true);
				Hold(Seconds(words, 2));
				Input.SetKey(key, false);
				// One more frame runs with the key released, as Touch does after lifting the
				// touch.
				Engine.Step();
				break;
			case "state": State(); break;
			case "buy":
				Console.WriteLine("[billing] buy " + words[1] + ": " + (SfLibBillerManager._biller.DoInitiatePurchase(words[1]) ? "under way" : "refused"));
				// A tenth of a second of frames follows, so outcomes raised during them are
				// printed before the next command.
				Engine.Run(0.1f);
				break;
			case "restore":
				Console.WriteLine("[billing] restore: " + (SfLibBillerManager._biller.DoRestoreTransactions() ? "under way" : "refused"));
				Engine.Run(0.1f);
				break;
			case "quit": Engine.quitRequested = true; break;
			default: throw new ArgumentException("unknown command " + words[0]);
		}
	}

	static void Touch(Vector2 point, float seconds)
	{
		Input.SetTouch(point);
		Hold(seconds);
		Input.SetTouch(null);
		Engine.Step();
	}

	/// <summary>Where a touch lands on the object: inside its GUITexture's rect near the top left corner (clear of the menus'
	/// buttons), or at its position through the camera that sees it.</summary>
	public static Vector2? ScreenPoint(string name)
	{
		// GameObject.Find only returns active objects, hence tap's "no active object" message.
		GameObject go = GameObject.Find(name);
		if (go == null) return null;
		GUITexture gt = go.GetComponent<GUITexture>();
		if (gt != null)
		{
			Rect r = gt.pixelInset;
			// Example: the ad at (0.5, 0.5) on an 800 by 600 screen with inset (-100, -50, 200,
			// 100) gives x 400 - 100 + 20 = 320 and y 300 - 50 + 90 = 340.
			return new Vector2(go.transform.position.x * Screen.width + r.x + r.width / 10, go.transform.position.y * Screen.height + r.y + r.height * 0.9f);
		}
		// An object under a camera, like the menus under the GUI camera, uses that camera;
		// otherwise the first live camera whose viewport holds the point in front of it wins.
		Camera camera = go.transform.root.GetComponent<Camera>();
		foreach (Camera c in Engine.Live<Camera>())
		{
			Vector3 v = c.WorldToViewportPoint(go.transform.position);
			if (camera == null && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1 && v.z >= 0) camera = c;
		}
		// Null when no camera sees the object; the screen point's depth is dropped in the
		// conversion to Vector2.
		return camera == null ? (Vector2?)null : camera.WorldToScreenPoint(go.transform.position);
	}

	static void State()
	{
		Console.WriteLine("level: " + Application.loadedLevelName + "  time: " + Time.time.ToString("F2", CultureInfo.InvariantCulture));
		GameManager game = Singleton<GameManager>.Instance;
		if (game != null && game.Player != null) lastPlayer = game.Player;
		if (lastPlayer != null && Application.loadedLevelName == "game")
			Console.WriteLine("player: " + lastPlayer.transform.position + " " + (lastPlayer.stateMachine != null ? lastPlayer.stateMachine.CurrentState.ToString() : "-") + " " + lastPlayer.ElementalType
				+ (lastPlayer.IsDead ? " dead: " + lastPlayer.DeathCause : " alive") + (lastPlayer ? "" : " (gone)") + (lastPlayer && lastPlayer.IsTransforming() ? " transforming" : ""));
		else Console.WriteLine("player: none");
		// Only texts whose material alpha is above 0 are listed, so faded-out texts drop out.
		Console.WriteLine("texts: " + string.Join(" | ", Engine.Live<TextMesh>().Where(t => t.GetComponent<MeshRenderer>().material.color.a > 0).Select(t => t.name + "=" + t.text)));
		ScoreManager score = Singleton<ScoreManager>.Instance;
		Hud hud = Singleton<Hud>.Instance;
		Console.WriteLine("score: " + (hud != null ? hud.textScore.text : "-") + "  highscore: " + PlayerPrefs.GetInt("highscore", 0)
			+ "  multiplier: " + (score != null ? score.Multiplier.ToString() : "-") + "  speed: " + (game != null ? game.speed.ToString(CultureInfo.InvariantCulture) : "-")
			+ "  volume: " + AudioListener.volume);
		Sparrow sparrow = Sparrow.GetInstance();
		// Inactive goods are included; each balance reads PlayerPrefs under sf-vg- plus the id, 0
		// when unset.
		string goods = sparrow == null ? "" : string.Concat(sparrow.GetComponentsInChildren<SfVirtualGood>(true).Select(vg => ", " + vg._id + " " + PlayerPrefs.GetInt("sf-vg-" + vg._id, 0)));
		Console.WriteLine("balances: currency " + PlayerPrefs.GetInt("sf-vc-balance", 0) + goods + "  impressions: " + SfAd.impressionCount
			+ "  ad showing: " + (SfTeldanexAdsConfig._config != null && SfTeldanexAdsConfig._config.adRoot.activeSelf ? "yes, sf-adactive " + PlayerPrefs.GetInt("sf-adactive", 0) : "no"));
	}
}
