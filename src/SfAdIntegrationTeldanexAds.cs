using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The in-house ad server's integration. One class backs two names: "lsf" (frontfill) and "ls"
/// (backfill). Supports only ads without rewards or custom rewards, of both ad types.
/// </summary>
public class SfAdIntegrationTeldanexAds : SfLibAdIntegration {

	private bool isFrontfill;

	// Placements whose ad SfTeldanexAdsConfig reported cached and that were not shown since.
	private HashSet<string> cachedPlacements = new HashSet<string>();

	public SfAdIntegrationTeldanexAds(bool isFrontfill) : base() {
		this.isFrontfill = isFrontfill;
	}

	public override string getName() {
		return isFrontfill ? "lsf" : "ls";
	}

	public override bool checkSupport (SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		if (rw != SfAd.Rewards.None) {
			return false;
		}

		if (customRw != SfAd.CustomRewards.None) {
			return false;
		}

		return true;
	}

	public override void cacheAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		SfTeldanexAdsConfig._config.loadAd (placement, tp, isFrontfill, this);
	}

	public void onCacheDone(string placement) {
		cachedPlacements.Add (placement);
		fireCache (placement);
	}

	public void onCacheFail(string placement) {
		cachedPlacements.Remove (placement);
		fireCacheFailed (placement);
	}

	public override void showAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		SfTeldanexAdsConfig._config.ShowAd (placement);
		cachedPlacements.Remove (placement);
		fireShowDone (placement);
	}

	public override bool canShowAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		return cachedPlacements.Contains (placement);
	}
}
