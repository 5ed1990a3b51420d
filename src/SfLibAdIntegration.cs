/*
 * Base for ad services: SfAd calls the abstract checks and actions for a placement, and a subclass
 * reports back through the protected fire methods, which pass the placement and itself to
 * SfLibAdPlacementManager.
 */
using UnityEngine;

/// <summary>
/// An ad service as SfAd sees it. Reports go through SfLibAdPlacementManager to the SfAd of the
/// placement.
/// </summary>
public abstract class SfLibAdIntegration
{
	public abstract string getName();

	public abstract bool checkSupport(SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount);

	public abstract void cacheAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount);

	public abstract void showAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount);

	public abstract bool canShowAd(string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount);

	/// <summary>
	/// SfAd ignores a cache report from any integration other than the one it last asked.
	/// </summary>
	protected void fireCache(string placement) {
		SfLibAdPlacementManager.fireCache(placement, this);
	}

	protected void fireCacheFailed(string placement) {
		SfLibAdPlacementManager.fireCacheFailed(placement, this);
	}

	protected void fireShowDone(string placement) {
		SfLibAdPlacementManager.fireShowDone(placement, this);
	}
}
