/*
 * Runs start-up in a fixed order inside one Start coroutine. The bundle config loads before its
 * store value is copied. Optional server settings are stored through SfLibUserData before
 * SfLibBillerManager.Initialise runs. SfStart reaches the children only after that call returns.
 * The rest is a small API that other code reaches through GetInstance: a persistent user id, the
 * boot count, and virtual-good and currency tallies, all kept in PlayerPrefs under keys that begin
 * with sf-, plus event tracking that only logs.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Root of the Sf* config objects; survives level loads. On start it reads the bundle config,
/// counts the boot, fetches the server's settings, starts billing and then sends SfStart to its
/// children.
/// </summary>
public class Sparrow : MonoBehaviour
{
	public enum AndroidStore { GooglePlay, Amazon, NokiaStore, AndroidOther }

	public string teldanexId;
	public AndroidStore androidStore;
	public string configUrl;

	static Sparrow _instance;

	public static Sparrow GetInstance() {
		return _instance;
	}

	void Awake() {
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	IEnumerator Start() {
		SparrowConfigIO.Load();
		androidStore = SparrowConfigIO._store;

		// The count is written before it is read back, so the first boot logs 1.
		PlayerPrefs.SetInt("sf-bootcount", GetBootCount() + 1);
		Debug.Log("Sparrow: boot " + GetBootCount());

		if (!string.IsNullOrEmpty(configUrl)) {
			WWW www = new WWW(configUrl);
			yield return www;
			if (www.error != null) {
				Debug.Log("Sparrow: settings not retrieved from server: " + www.error);
			} else {
				// Each line is cut at its first '=', so "url = a=b" gives key url and value a=b;
				// lines without '=' are skipped, and Trim drops a trailing carriage return.
				foreach (string line in www.text.Split('\n')) {
					int eq = line.IndexOf('=');
					if (eq < 0) {
						continue;
					}
					SfLibUserData.SetConfig(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
				}
				Debug.Log("Sparrow: settings retrieved from server");
			}
		}

		SfLibBillerManager.Initialise(this);

		BroadcastMessage("SfStart", SendMessageOptions.DontRequireReceiver);
	}

	public string GetUserUid() {
		string uid = PlayerPrefs.GetString("sf-uid", string.Empty);
		if (uid.Length == 0) {
			// Made only when none is stored, then reused: a GUID as 32 hex digits with no hyphens.
			uid = Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString("sf-uid", uid);
		}
		return uid;
	}

	public int GetBootCount() {
		return PlayerPrefs.GetInt("sf-bootcount", 0);
	}

	public void TrackEvent(string name, string key1, string value1, string key2, double value2) {
		Debug.Log("Sparrow: event " + name + " " + key1 + "=" + value1 + " " + key2 + "=" + value2);
	}

	public SfVirtualGood VgGetItem(string uid) {
		foreach (SfVirtualGood vg in GetComponentsInChildren<SfVirtualGood>(true)) {
			if (vg._id == uid) {
				return vg;
			}
		}
		return null;
	}

	public void VgReward(string uid, int amount, string source) {
		PlayerPrefs.SetInt("sf-vg-" + uid, PlayerPrefs.GetInt("sf-vg-" + uid, 0) + amount);
		Debug.Log("Sparrow: " + amount + " x " + uid + " rewarded by " + source);
	}

	public void VcReward(int amount, string source) {
		PlayerPrefs.SetInt("sf-vc-balance", PlayerPrefs.GetInt("sf-vc-balance", 0) + amount);
		Debug.Log("Sparrow: " + amount + " currency rewarded by " + source);
	}
}
