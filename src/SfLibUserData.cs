using UnityEngine;

/// <summary>
/// The settings retrieved from the Sparrow server, kept in PlayerPrefs under "sf-cfg-" + key.
/// </summary>
public class SfLibUserData
{
	const string PREFIX = "sf-cfg-";

	public static void SetConfig(string key, string value) {
		PlayerPrefs.SetString(PREFIX + key, value);
	}

	public static string GetConfig(string key, string defaultValue) {
		return PlayerPrefs.GetString(PREFIX + key, defaultValue);
	}

	public static int GetConfigInt(string key, int defaultValue) {
		int value;
		if (int.TryParse(GetConfig(key, string.Empty), out value)) {
			return value;
		}
		return defaultValue;
	}
}
