// Stand-in for the MediaBrix native ad plugin: Initialize, Load and Show answer the listener on a
// later frame, as the native side does; a test may set adsUnavailable so loads find no ad.
using System.Collections.Generic;
using UnityEngine;

public static class MediabrixPlugin
{
	// When set, Load answers OnAdUnavailable instead of OnAdReady.
	public static bool adsUnavailable;

	class Answer
	{
		public int frame;
		public string method;
		public string arg;
	}

	// Delivers the queued answers from its Update.
	class Runner : MonoBehaviour
	{
		void Update() {
			Deliver();
		}
	}

	static MonoBehaviour _listener;
	static Runner _runner;
	static List<Answer> _answers = new List<Answer>();

	public static void Initialize(string url, string appId, MonoBehaviour listener) {
		Debug.Log("MediabrixPlugin: Initialize " + url + " app " + appId);
		_listener = listener;
		_answers.Clear();
		if (_runner == null) {
			GameObject go = new GameObject("MediabrixPlugin");
			Object.DontDestroyOnLoad(go);
			_runner = go.AddComponent<Runner>();
		}
		Queue("OnStarted", "started");
	}

	public static void Load(string zone, Dictionary<string, string> vars) {
		Debug.Log("MediabrixPlugin: Load " + zone);
		Queue(adsUnavailable ? "OnAdUnavailable" : "OnAdReady", zone);
	}

	public static void Show(string zone) {
		Debug.Log("MediabrixPlugin: Show " + zone);
		Queue("OnAdRewardConfirmation", zone);
		Queue("OnAdClosed", zone);
	}

	static void Queue(string method, string arg) {
		Answer a = new Answer();
		a.frame = Time.frameCount;
		a.method = method;
		a.arg = arg;
		_answers.Add(a);
	}

	static void Deliver() {
		int now = Time.frameCount;
		List<Answer> due = _answers.FindAll(a => a.frame < now);
		_answers.RemoveAll(a => a.frame < now);
		foreach (Answer a in due) {
			Debug.Log("MediabrixPlugin: " + a.method + " " + a.arg);
			if (_listener != null) {
				_listener.SendMessage(a.method, a.arg);
			}
		}
	}
}
