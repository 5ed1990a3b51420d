/*
 * Wraps the plugin's rescue zone as an ad integration that can carry a virtual-good reward. It
 * runs the same requested, cached and expired cycle as the encourage integration, with its own
 * flags. showAd records the good and amount and shows the zone only for a custom reward whose good
 * the Sparrow instance knows. onReward, called by SfMediabrixConfig on the plugin's reward
 * confirmation, grants what showAd recorded.
 */
using UnityEngine;
using System.Collections.Generic;

public class SfLibAdIntegrationMbrixRescue : SfLibAdIntegration {
	
	private bool adRequested;
	private bool _cacheSuccess;
	private bool _cacheFailed;
	/// <summary>
	/// These three fields hold the reward from the last rewarded showAd until onReward grants it.
	/// On that path the currency amount is always set to 0.
	/// </summary>
	private int _rewardVC;
	private int _rewardVG;
	private string _rewardVGItem;
	private float timeAdRequested;
	
	// Mediabrix Vars
	private string mbEnticeText = "Watch this video to earn";
	private string mbRewardText = "extra moves!";
	private string mbRescueTitle = "Need a boost?";
	private string mbRescueText = "is here to help.";
	private string mbRewardIcon = "http://mediabrix.vo.llnwd.net/o38/rewards/mobile/images/reward_item.png";
	private string mbUId = "SampleGameRescue";
	private string mbOptinbuttonText = "Tap here for your free boost";

	private Dictionary<string, string> mbVars = new Dictionary<string, string>();

	public SfLibAdIntegrationMbrixRescue() : base() {
		if (SfMediabrixConfig.mbRescueId.Length == 0) {
			Debug.Log ("Sparrow: Mediabrix Rescue ID is NULL");
		}
		mbEnticeText = SfLibUserData.GetConfig ("sf-mbrix-rescue-desc-prefix", mbEnticeText);
		mbRewardText = SfLibUserData.GetConfig ("sf-mbrix-rescue-reward", mbRewardText);
		mbRescueTitle = SfLibUserData.GetConfig ("sf-mbrix-rescue-ad-title", mbRescueTitle);
		mbRewardIcon = SfLibUserData.GetConfig ("sf-mbrix-rescue-icon", mbRewardIcon);
		mbRescueText = SfLibUserData.GetConfig ("sf-mbrix-rescue-brand-postfix", mbRescueText);
		mbUId = SfLibUserData.GetConfig ("sf-mbrix-rescue-uid", mbUId);
		// The device identifier is appended straight to the configured prefix with no separator,
		// so the uid differs per device even when config gives one prefix.
		mbUId += SystemInfo.deviceUniqueIdentifier;
		Debug.Log(mbUId);
		mbOptinbuttonText = SfLibUserData.GetConfig ("sf-mbrix-rescue-button-txt", mbOptinbuttonText);
		
		mbVars["enticeText"] = mbEnticeText;
		mbVars["rewardText"] = mbRewardText;
		mbVars["rewardIcon"] = mbRewardIcon;
		mbVars["rescueTitle"] = mbRescueTitle;
		mbVars["rescueText"] = mbRescueText;
		mbVars["uid"] = mbUId;
		// All variables are fixed here, so config changes after construction do not reach later
		// loads.
		mbVars["optinbuttonText"] = mbOptinbuttonText;
	}
		
	public override string getName() {
		return "mbrix-rescue";
	}
		
	string plc = string.Empty;

	public override bool checkSupport (SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount)
	{
		Debug.Log("Sparrow: Mediabrix Rescue - Check Support");
		
		// Unlike the encourage integration, rewarded requests are accepted; only MoreApps and a
		// not-yet-started engine are refused.
		if (tp == SfAd.AdType.MoreApps) {
			return false;
		}
		
		if (!SfMediabrixConfig._mbEngineStarted) {
			return false;
		}
		
		return true;
	}
		
	public override void cacheAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		Debug.Log("Sparrow: Mediabrix Rescue - Cache");

		if (SfMediabrixConfig._mbEngineStarted) {
			if (!adRequested && !_cacheSuccess) {
				plc = placement;
				MediabrixPlugin.Load (SfMediabrixConfig.mbRescueId, mbVars);
				adRequested = true;
				_cacheFailed = false;
				_cacheSuccess = false;
				timeAdRequested = Time.time;
			} else if (_cacheSuccess) {
				Debug.Log ("Sparrow: Mediabrix Rescue - Ad already cached");
				plc = placement;
				fireCache(plc);
			} else if (adRequested) {
				Debug.Log ("Sparrow: Mediabrix Rescue - Ad already requested");
				plc = placement;
				// Same expiry rule as the encourage integration: the call after expiry, not this
				// one, starts a fresh load.
				if (Time.time - timeAdRequested >= SfMediabrixConfig._adExpireTime) {
					fireCacheFailed (plc);
					adRequested = false;
					timeAdRequested = 0;
				}
			}
		} else {
			Debug.Log ("Sparrow: Mediabrix Rescue - Engine Not Started");
			plc = placement;
			adRequested = false;
			fireCacheFailed (placement);
		}
	}
		
	public override void showAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		Debug.Log("Sparrow: Mediabrix Rescue - Show");
		
		// A request with no reward, or with a reward but no custom reward, only reports show done
		// and clears the request flag. The cached flag stays set.
		if (rw == SfAd.Rewards.None) {
			fireShowDone(placement);
			adRequested = false;
		} else {
			bool sendRewardRequest = false;

			Sparrow s = Sparrow.GetInstance();

			// Check if Rewards are Virtual Currency
			if (customRw == SfAd.CustomRewards.None) {
				fireShowDone(placement);
				adRequested = false;
			} else {
				
				_rewardVC = 0;
				_rewardVG = vgAmount;
				_rewardVGItem = vgUid;
				
				// A vgUid that is null or empty, or that does not resolve to an item, leaves
				// sendRewardRequest false, so nothing is shown or reported.
				if (s != null && vgUid != null && vgUid.Length > 0) {				
					SfVirtualGood vgItem = s.VgGetItem(vgUid);
					
					if (vgItem != null) {
						sendRewardRequest = true;
					}
				}
			}

			// After showing, all three flags are cleared, so the next cacheAd starts a fresh load.
			if (sendRewardRequest) {
				MediabrixPlugin.Show (SfMediabrixConfig.mbRescueId);
				fireShowDone(placement);
				adRequested = false;
				_cacheSuccess = false;
				_cacheFailed = false;
			}
		}
	}
		
	public override bool canShowAd (string placement, SfAd.AdType tp, SfAd.Rewards rw, SfAd.CustomRewards customRw, string vgUid, int vgAmount) {
		bool r = false;

		r = _cacheSuccess;
		Debug.Log("Sparrow: Mediabrix Rescue - canShow: "+r);
		return r;
	}
	
	#region MEDIABRIX_DELEGATES

	// Notification from native code for OnAdReady/OnSuccess match
	public void onAdLoaded() {
		Debug.Log ("Sparrow: Mediabrix Rescue - AdLoaded");
		fireCache(plc);
		adRequested = false;
		_cacheSuccess = true;
	}
		
	// Notification from native code for OnFailure match
	public void onFailedToLoad() {
		Debug.Log ("Sparrow: Mediabrix Rescue - AdFailedToLoad");
		fireCacheFailed(plc);
		adRequested = false;
		_cacheFailed = true;
	}

	// Notification from native code for OnReward match
	public void onReward() {
		Debug.Log ("Sparrow: Mediabrix Rescue - onReward");

		Sparrow s = Sparrow.GetInstance ();
		if (s != null) {
			// A recorded good name wins; otherwise currency is granted using _rewardVC. The
			// recorded values are not cleared, so a repeated confirmation grants again. Without a
			// Sparrow instance nothing is granted.
			if (_rewardVGItem != null && _rewardVGItem.Length > 0){
				s.VgReward(_rewardVGItem,_rewardVG, "mbrix-rescue");
			} else {
				s.VcReward(_rewardVC, "mbrix-rescue");
			}
		}
	}
	#endregion
}
