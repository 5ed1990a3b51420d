/*
 * Rewarded-ad integration around MediabrixPlugin. The constructor builds the variable set sent
 * with every load, and cacheAd starts at most one load at a time. The plugin callbacks onAdLoaded
 * and onFailedToLoad report the result for the placement held in plc, which is the one from the
 * latest cacheAd. showAd records the pending reward in the _reward fields before showing, and
 * onReward grants whatever they hold when it runs, so a second showAd replaces a reward not yet
 * granted.
 */
using UnityEngine;
using System.Collections.Generic;

public class SfLibAdIntegrationMbrixRewards:SfLibAdIntegration
{
	/// <summary>
	/// adRequested is true while a load is outstanding; _cacheSuccess is true from onAdLoaded until
	/// a successful showAd.
	/// </summary>
	bool 	adRequested=false;
	bool	_cacheSuccess = false;	
	bool 	_cacheFailed=false;
	int		_rewardVC = 0;		
	int 	_rewardVG = 0;
	string 	_rewardVGItem;
	float	timeAdRequested=0f;

	string	plc = string.Empty;

	string mbRewardText = @"Here is the gem for your collection!";
	string mbRewardIcon = @"http://mediabrix.vo.llnwd.net/o38/rewards/mobile/images/reward_item.png";
	string mbAchievementText = @"You have achieved your milestone on the map!";
	string mbGameName = string.Empty;
	string mbUId = "LunaAgeOfGemsRewards";
	
	Dictionary< string, string > mbVars= new Dictionary<string,string>();

	public SfLibAdIntegrationMbrixRewards():base() {
		if (SfMediabrixConfig.mbRewardsId.Length == 0) {
			Debug.Log("Sparrow: Mediabrix Rewards ID is NULL");
		}
		
		mbRewardText = SfLibUserData.GetConfig("sf-mbrix-reward-desc",mbRewardText);
		mbRewardIcon = SfLibUserData.GetConfig("sf-mbrix-reward-icon",mbRewardIcon);
		mbAchievementText = SfLibUserData.GetConfig("sf-mbrix-reward-ach-text",mbAchievementText);
		mbGameName = SfLibUserData.GetConfig("sf-mbrix-reward-game-name",mbGameName);
		mbUId = SfLibUserData.GetConfig("sf-mbrix-reward-uid",mbUId);
		// The device identifier is appended after any configured uid, so the value sent differs
		// per device.
		mbUId+=SystemInfo.deviceUniqueIdentifier;
		Debug.Log(mbUId);
		
		mbVars["rewardText"]		= mbRewardText;
		mbVars["rewardIcon"]		= mbRewardIcon;
		mbVars["achievementText"]	= mbAchievementText;
		mbVars["gameName"]			= mbGameName;
		mbVars["uid"]				= mbUId;

	}	
	public override string getName() {
		return "mbrix-rewards";
	}
	
	public override bool checkSupport(SfAd.AdType tp, 
	                                  SfAd.Rewards rw, 
	                                  SfAd.CustomRewards customRw, 
	                                  string vgUid, 
	                                  int vgAmount) 
	{
		Debug.Log("Sparrow: Mediabrix Rewards - Check Support");
		// MoreApps requests are never supported, and nothing is supported until the ad engine has
		// started.
		if (tp==SfAd.AdType.MoreApps)
			return false;
		if (!SfMediabrixConfig._mbEngineStarted)
			return false;
		
		return true;
	}
	
	public override void cacheAd(string placement, SfAd.AdType tp, 
	                             SfAd.Rewards rw, 
	                             SfAd.CustomRewards customRw, 
	                             string vgUid, 
	                             int vgAmount) 
	{
		Debug.Log("Sparrow: Mediabrix Rewards - Cache");
		
		if (SfMediabrixConfig._mbEngineStarted) {
			// A new load starts only when no load is pending and no ad is cached; a cached ad
			// answers at once through fireCache.
			if (!adRequested && !_cacheSuccess) {
				plc = placement;
				MediabrixPlugin.Load(SfMediabrixConfig.mbRewardsId, mbVars);	
				adRequested = true;
				_cacheFailed= false;
				_cacheSuccess= false;
				timeAdRequested = Time.time;
			}
			else if (_cacheSuccess) {
				Debug.Log ("Sparrow: Mediabrix Rewards - Ad already cached");
				plc = placement;
				fireCache(plc);
			}
			else if (adRequested) {
				Debug.Log("Sparrow: Mediabrix Rewards - Ad already requested");
				plc = placement;
				// A pending load is given up after _adExpireTime seconds. With an expiry of 30 and
				// a request at time 100, a call at 125 only updates plc, while one at 131 fires
				// cache-failed and clears adRequested so the next call loads again.
				if (Time.time - timeAdRequested >= SfMediabrixConfig._adExpireTime) {
					fireCacheFailed(plc);
					adRequested = false;
					timeAdRequested = 0;
				}

			}
		}
		else {
			Debug.Log("Sparrow: Mediabrix Rewards - Engine Not Started");
			// Without a started engine, the failure is reported immediately for this placement.
			plc = placement;
			adRequested = false;
			fireCacheFailed(placement);
		}
	}
	
	public override void showAd(string placement, 
    	                        SfAd.AdType tp, 
	                            SfAd.Rewards rw, 
	                            SfAd.CustomRewards customRw, 
	                            string vgUid, 
	                            int vgAmount) 
	{	
		Debug.Log("Sparrow: Mediabrix Rewards - Show");
		// With no reward, the plugin ad is not shown and the call is reported done straight away.
		if (rw==SfAd.Rewards.None) {
			fireShowDone(placement);
			adRequested = false;
		}
		else {
			bool valid=false;
			Sparrow sparrow = Sparrow.GetInstance();
			int finalVCAmt = SfMediabrixConfig._mbRewardAmt;
			// Default reward: a currency amount from _mbRewardAmt, valid whenever a Sparrow
			// instance exists. Custom reward: vgAmount of item vgUid, valid only if Sparrow knows
			// that item.
			if (customRw==SfAd.CustomRewards.None) {
				if (sparrow!=null) {
					valid=true;
				}
				_rewardVC = finalVCAmt;
				_rewardVG = 0;
				_rewardVGItem = null;
			}
			else {
				finalVCAmt = vgAmount;
				_rewardVC = 0;
				_rewardVG = vgAmount;
				_rewardVGItem = vgUid;
				if (sparrow!=null && vgUid!=null && vgUid.Length>0) {
					SfVirtualGood vGood = sparrow.VgGetItem(vgUid);
					if (vGood!=null)
						valid=true;					
				}
			}

			// If the reward is not valid, nothing is shown, no done callback fires and the cache
			// flags are kept. Otherwise the flags are cleared so the next cacheAd starts a fresh
			// load.
			if (valid) {
				MediabrixPlugin.Show(SfMediabrixConfig.mbRewardsId);
				fireShowDone(placement);
				adRequested = false;
				_cacheSuccess=false;
				_cacheFailed=false;
			}
		}
	}
	
	public override bool canShowAd(string placement, 
	                               SfAd.AdType tp, 
	                               SfAd.Rewards rw, 
	                               SfAd.CustomRewards customRw, 
	                               string vgUid, 
	                               int vgAmount) 
	{
		bool res = false;
		// Only a completed load counts; the arguments are ignored.
		res = _cacheSuccess;
		Debug.Log("Sparrow: Mediabrix Rewards - canShow: " + res);
		return res;
	}
	
	public void onAdLoaded() {
		Debug.Log("Sparrow: Mediabrix Rewards - AdLoaded");
		fireCache(plc);
		adRequested = false;
		_cacheSuccess = true;
	}
	
	public void onFailedToLoad() {
		Debug.Log("Sparrow: Mediabrix Rewards - AdFailedToLoad");
		fireCacheFailed(plc);
		adRequested = false;
		_cacheFailed= true;
	}

	public void onReward() {
		Debug.Log("Sparrow: Mediabrix Rewards - onReward");
		Sparrow sparrow = Sparrow.GetInstance();
		if (sparrow!=null) {
			// A stored item id selects a goods reward; otherwise the currency amount is granted.
			// Both are tagged "mbrix-rewards".
			if (_rewardVGItem!=null && _rewardVGItem.Length>0) {
				sparrow.VgReward(_rewardVGItem,_rewardVG, "mbrix-rewards");
			}	
			else 
				sparrow.VcReward(_rewardVC, "mbrix-rewards");
		}
	}	
}
