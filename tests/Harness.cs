using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using SpriteRunner.Managers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program anew: an empty engine, its own player preferences, the example's
/// levels, and the settings server's files read through file:// URLs (no server needed).
/// </summary>
public abstract class Harness : IDisposable
{
	protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "spriterunner-tests-" + Guid.NewGuid().ToString("N"));
	public static readonly string Repo = FindRepo();

	protected Harness()
	{
		Engine.Reset();
		Debug.output = null;
		Debug.history.Clear();
		Application.persistentDataPath = dataFolder;
		Levels.configUrl = Url("stubs/server/config.txt");
		Levels.Register();
		ResetStatics(typeof(GameManager), typeof(SfLibAdPlacementManager), typeof(SfAd), typeof(SfMediabrixConfig), typeof(MediabrixPlugin),
			typeof(SfLibBillerManager), typeof(Unibill.Impl.Unibiller), typeof(OnePF.OpenIAB), typeof(OpenIABEventManager));
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
	}

	static string FindRepo()
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "SpriteRunner.sln"))) dir = Path.GetDirectoryName(dir);
		return dir;
	}

	public static string Url(string repoPath) { return new Uri(Path.Combine(Repo, repoPath)).AbsoluteUri; }

	/// <summary>Statics live as long as the process, as on a device; a new test is a new start.</summary>
	static void ResetStatics(params Type[] types)
	{
		foreach (Type type in types)
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (f.IsLiteral || f.IsInitOnly) continue;
				object fresh = f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType)
					: f.GetValue(null) != null && f.FieldType.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) ? Activator.CreateInstance(f.FieldType) : null;
				if (f.FieldType == typeof(string)) fresh = f.GetValue(null);
				f.SetValue(null, fresh);
			}
	}

	/// <summary>Starts on "menu" and lets Sparrow finish its start.</summary>
	protected void Boot()
	{
		Engine.LoadLevel("menu");
		Engine.Run(0.1f);
	}

	protected static void Tap(string name)
	{
		Vector2? point = Program.ScreenPoint(name);
		Assert.True(point.HasValue, "nothing to tap named " + name);
		Input.SetTouch(point);
		Engine.Step();
		Input.SetTouch(null);
		Engine.Step();
	}

	protected static void Key(KeyCode key, float seconds)
	{
		Input.SetKey(key, true);
		Engine.Run(Math.Max(seconds, Engine.frameTime));
		Input.SetKey(key, false);
		Engine.Step();
	}

	protected static bool Logged(string text) { return Debug.history.Exists(l => l.Contains(text)); }
}
