/*
 * Keeps two static maps, integrations by name filled by addAdIntegration and SfAds by placement
 * filled from each SfAd's Awake; each fire method looks up the placement's SfAd and hands it the
 * report, dropping it with a log when none is registered.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the ad integrations by name and the SfAd of each placement (the newest one wins), and
/// routes the integrations' reports to it.
/// </summary>
public class SfLibAdPlacementManager
{
	static Dictionary<string, SfLibAdIntegration> _integrations = new Dictionary<string, SfLibAdIntegration>();
	static Dictionary<string, SfAd> _placements = new Dictionary<string, SfAd>();

	public static void addAdIntegration(string name, SfLibAdIntegration integration) {
		_integrations[name] = integration;
		Debug.Log("Sparrow: ad integration added: " + name);
	}

	/// <summary>
	/// An unknown name gives null, which SfAd logs and skips.
	/// </summary>
	public static SfLibAdIntegration getAdIntegration(string name) {
		SfLibAdIntegration integration;
		_integrations.TryGetValue(name, out integration);
		return integration;
	}

	public static void addPlacement(SfAd ad) {
		_placements[ad.placement] = ad;
	}

	static SfAd getPlacement(string placement) {
		SfAd ad;
		// The null test also catches an SfAd whose object was destroyed, since Unity compares it
		// equal to null.
		if (!_placements.TryGetValue(placement, out ad) || ad == null) {
			Debug.Log("Sparrow: no ad placement " + placement);
			return null;
		}
		return ad;
	}

	public static void fireCache(string placement, SfLibAdIntegration integration) {
		SfAd ad = getPlacement(placement);
		if (ad != null) {
			ad.onCache(integration);
		}
	}

	public static void fireCacheFailed(string placement, SfLibAdIntegration integration) {
		SfAd ad = getPlacement(placement);
		if (ad != null) {
			ad.onCacheFailed(integration);
		}
	}

	public static void fireShowDone(string placement, SfLibAdIntegration integration) {
		SfAd ad = getPlacement(placement);
		if (ad != null) {
			ad.onShowDone(integration);
		}
	}
}
