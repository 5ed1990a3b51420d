/*
 * Wraps a reward-free ad zone of the native plugin as an ad integration. The constructor builds
 * the load variables from config, and cacheAd starts at most one load at a time. The plugin's
 * ready or unavailable events reach onAdLoaded or onFailedToLoad through SfMediabrixConfig, which
 * set the cached flag and report through fireCache or fireCacheFailed. canShowAd returns only the
 * cached flag, and showAd clears every flag so the next cacheAd loads again.
 */
using UnityEngine;
using System.Collections.Generic;

public class SfLibAdIntegrationMbrixEncourage : SfLibAdIntegration {
	
	private bool adRequested;
	private bool _cacheSuccess;
	private bool _cacheFailed;
	/// <summary>
	/// Time.time of the last load request; cacheAd compares it with SfMediabrixConfig._adExpireTime
	/// to give up on a request that never answered.
	/// </summary>
	private float timeAdRequested;
			
	private string mbLoadingText = "Loading ...";

	// Mediabrix Vars
	private Dictionary<string, string> mbVars = new Dictionary<string, string>();

	public SfLibAdIntegrationMbrixEncourage() : base() {
		if (SfMediabrixConfig.mbEncourageId.Length == 0) {
			Debug.Log ("Sparrow: Mediabrix Encourage ID is NULL");
		}
		// A value from config replaces the built-in default text; otherwise the default is sent
		// with every load.
		mbLoadingText = SfLibUserData.GetConfig ("sf-mbrix-encourage-loading-text", mbLoadingText);

		mbVars["loadingText"] = mbLoadingText;
	}

	public override string getName() {
		return "mbrix";
	}

	/// <summary>
	/// Placement from the latest cacheAd. The load callbacks carry no placement, so they report
	/// this one, which a later cacheAd may already have overwritten.
	/// </summary>
	string plc = string.Empty;

	public override bool checkSupport (SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		Debug.Log("Sparrow: Mediabrix Encourage - check support");

		// Only requests with no reward, no custom reward and a type other than MoreApps are
		// accepted, and only after OnStarted has set the engine flag.
		if (rw != SfAd.Rewards.None) {
			return false;
		}

		if (customRw != SfAd.CustomRewards.None) {
			return false;
		}

		if (tp == SfAd.AdType.MoreApps) {
			return false;
		}
		
		if (!SfMediabrixConfig._mbEngineStarted) {
			return false;
		}
		
		return true;
	}
	
	public override void cacheAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		Debug.Log("Sparrow: Mediabrix Encourage - Cache");

		if (SfMediabrixConfig._mbEngineStarted) {
			// With nothing requested and nothing cached, a load starts. A cached ad is reported at
			// once. A pending request is left alone until it is at least _adExpireTime seconds
			// old. Then this call reports failure and clears the flag, and the following call
			// loads again. Example: expire time 30, request at 10, call at 45 gives 35 ≥ 30, so it
			// fails.
			if (!adRequested && !_cacheSuccess) {
				plc = placement;
				MediabrixPlugin.Load (SfMediabrixConfig.mbEncourageId, mbVars);
				adRequested = true;
				timeAdRequested = Time.time;
				_cacheFailed = false;
				_cacheSuccess = false;
			} else if (_cacheSuccess) {
				Debug.Log ("Sparrow: Mediabrix Encourage - Ad already cached");
				plc = placement;
				fireCache(plc);

			} else if (adRequested) {
				Debug.Log ("Sparrow: Mediabrix Encourage - Ad already requested");
				plc = placement;
				if (Time.time - timeAdRequested >= SfMediabrixConfig._adExpireTime) {
					fireCacheFailed (plc);
					adRequested = false;
					timeAdRequested = 0;
				}
			}
		} else {
			Debug.Log ("Sparrow: Mediabrix Encourage - Engine Not Started");
			plc = placement;
			adRequested = false;
			fireCacheFailed (placement);
		}
	}

	public override void showAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		Debug.Log("Sparrow: Mediabrix Encourage - Show");

		MediabrixPlugin.Show (SfMediabrixConfig.mbEncourageId);
		fireShowDone(placement);
		
		adRequested = false;
		_cacheSuccess = false;
		_cacheFailed = false;
	}

	public override bool canShowAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		bool r = false;

		r = _cacheSuccess;
		Debug.Log("Sparrow: Mediabrix Encourage - canShow: "+r);
		return r;
	}
		
	#region MEDIABRIX_DELEGATES
	// Notification from native code for OnAdReady/OnSuccess match
	public void onAdLoaded() {
		Debug.Log ("Sparrow: Mediabrix Encourage - AdLoaded");
		fireCache(plc);
		adRequested = false;
		_cacheSuccess = true;
	}


	// Notification from native code for OnFailure match
	public void onFailedToLoad() {
		Debug.Log ("Sparrow: Mediabrix Encourage - AdFailedToLoad");
		fireCacheFailed(plc);
		adRequested = false;
		_cacheFailed = true;
	}
	#endregion
}
