using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One ad placement. ShowAd shows through the first listed integration that supports the ad and
/// has one ready; otherwise it asks the supporting ones to cache, one at a time in list order,
/// and shows through the first that reports its cache.
/// </summary>
public class SfAd : MonoBehaviour
{
	public enum AdType { FullScreen, MoreApps }
	public enum Rewards { None, VirtualCurrency }
	public enum CustomRewards { None, VirtualGood }

	public static int impressionCount;

	public string placement;
	public AdType adType;
	public Rewards rewards;
	public CustomRewards customRewards;
	public string vgUid;
	public int vgAmount;
	public string[] integrations;

	List<SfLibAdIntegration> _toCache = new List<SfLibAdIntegration>();
	SfLibAdIntegration _asked;
	SfLibAdIntegration _cached;

	void Awake() {
		SfLibAdPlacementManager.addPlacement(this);
	}

	public void ShowAd() {
		Debug.Log("Sparrow: " + placement + ": ShowAd");
		_toCache.Clear();
		_asked = null;
		_cached = null;

		foreach (string name in integrations) {
			SfLibAdIntegration integration = SfLibAdPlacementManager.getAdIntegration(name);
			if (integration == null) {
				Debug.Log("Sparrow: " + placement + ": no integration " + name);
				continue;
			}
			if (!integration.checkSupport(adType, rewards, customRewards, vgUid, vgAmount)) {
				continue;
			}
			if (integration.canShowAd(placement, adType, rewards, customRewards, vgUid, vgAmount)) {
				_toCache.Clear();
				show(integration);
				return;
			}
			_toCache.Add(integration);
		}

		cacheNext();
	}

	void show(SfLibAdIntegration integration) {
		Debug.Log("Sparrow: " + placement + ": showing through " + integration.getName());
		integration.showAd(placement, adType, rewards, customRewards, vgUid, vgAmount);
	}

	void cacheNext() {
		if (_toCache.Count == 0) {
			_asked = null;
			Debug.Log("Sparrow: " + placement + ": no ad available, giving up");
			return;
		}
		_asked = _toCache[0];
		_toCache.RemoveAt(0);
		Debug.Log("Sparrow: " + placement + ": caching through " + _asked.getName());
		_asked.cacheAd(placement, adType, rewards, customRewards, vgUid, vgAmount);
	}

	public void onCache(SfLibAdIntegration integration) {
		if (integration != _asked) {
			return;
		}
		Debug.Log("Sparrow: " + placement + ": cached by " + integration.getName());
		_asked = null;
		_toCache.Clear();
		_cached = integration;
	}

	// A cached ad shows on the next frame: the Mbrix integrations note their cache only after
	// reporting it, so a show at once would leave them noted as cached.
	void Update() {
		if (_cached != null) {
			SfLibAdIntegration integration = _cached;
			_cached = null;
			show(integration);
		}
	}

	public void onCacheFailed(SfLibAdIntegration integration) {
		if (integration != _asked) {
			return;
		}
		Debug.Log("Sparrow: " + placement + ": cache failed at " + integration.getName());
		cacheNext();
	}

	public void onShowDone(SfLibAdIntegration integration) {
		impressionCount++;
		Debug.Log("Sparrow: " + placement + ": shown by " + integration.getName() + ", impressions " + impressionCount);
	}
}
