/*
 * A Unity component that starts the native ad plugin from server config and registers its ad
 * integrations with SfLibAdPlacementManager. SfStart puts the app and zone ids into static fields
 * that the integrations read, then initialises the plugin with this object as its event receiver.
 * It registers four integrations under fixed names. Plugin events arrive here: OnStarted sets the
 * static started flag, and ready, unavailable and reward events go to the integration whose zone
 * id equals the target.
 */
using UnityEngine;
using System.Collections.Generic;

public class SfMediabrixConfig : MonoBehaviour, MediaBrixAdEvents
{
	
	public bool switchedOn = true;
	
	private string mbServerURL = "http://mobile.mediabrix.com/v2/manifest";
	/// <summary>
	/// Set in the Inspector and copied to the static _adExpireTime in SfStart; the integrations
	/// compare the age of a pending load request against it.
	/// </summary>
	public float adExpireTime;

	private string mbAppId;
	[HideInInspector]
	public static bool _cacheMediabrixSuccess = false;
	
	// MediaBrix Integrations
	private SfLibAdIntegrationMbrixEncourage _integrationEncourage;
	private SfLibAdIntegrationMbrixRescue _integrationRescue;
	private SfLibAdIntegrationMbrixRewards _integrationRewards;
	
	// MediaBrix Integration IDs
	private string _integrationNameEncourage = "mbrix";
	private string _integrationNameRescue = "mbrix-rescue";
	private string _integrationNameRewards = "mbrix-rewards";
	private string _integrationNameBlock = "mbrix-block";
	
	public static string mbRescueId;
	public static string mbEncourageId;
	public static string mbRewardsId;

	public static int _mbRewardAmt;
	private int mbRewardAmt = 10;
	public static float _adExpireTime;

	/// <summary>
	/// Cleared in SfStart and set only by OnStarted; until then the encourage and rescue
	/// integrations refuse support and fail every cacheAd.
	/// </summary>
	public static bool _mbEngineStarted;
	
	// Mediabrix Vars
	public static Dictionary<string, string> _mbVars = new Dictionary<string, string>();
		
	void SfStart () {
		mbAppId = SfLibUserData.GetConfig ("sf-mbrix-appid", string.Empty);
		
		// When switched off or without an app id, the whole GameObject is destroyed before any
		// static id is set or any integration is registered.
		if (!switchedOn || mbAppId.Length == 0) {
			Debug.Log("Sparrow: Mediabrix: App ID retrieved from server is NULL");
			Destroy (this.gameObject);
			return;
		}

		// The reward amount and zone ids come from config; missing zone ids become empty strings,
		// which the integrations log at construction.
		mbRewardAmt = SfLibUserData.GetConfigInt ("sf-mbrix-reward", mbRewardAmt);
		mbRescueId = SfLibUserData.GetConfig ("sf-mbrix-rescue-id", string.Empty);
		mbEncourageId = SfLibUserData.GetConfig ("sf-mbrix-encourage-id", string.Empty);
		mbRewardsId = SfLibUserData.GetConfig ("sf-mbrix-rewards-id", string.Empty);
		mbServerURL = SfLibUserData.GetConfig ("sf-mbrix-serverurl", mbServerURL);

		// The started flag is cleared before the plugin is initialised, so only an OnStarted from
		// this initialisation turns it on.
		_mbEngineStarted = false;
		_adExpireTime = adExpireTime;
		_mbRewardAmt = mbRewardAmt;
		
		Debug.Log("Sparrow: Mediabrix: Initializing Mediabrix Plugin ...");
		MediabrixPlugin.Initialize(mbServerURL, mbAppId, this);
		
		_integrationEncourage = new SfLibAdIntegrationMbrixEncourage();
		_integrationRescue = new SfLibAdIntegrationMbrixRescue();
		_integrationRewards = new SfLibAdIntegrationMbrixRewards();
		
		if (_integrationEncourage != null) {
			SfLibAdPlacementManager.addAdIntegration(_integrationNameEncourage, _integrationEncourage);
		}
		if (_integrationRescue != null) {
			SfLibAdPlacementManager.addAdIntegration(_integrationNameRescue, _integrationRescue);
		}
		if (_integrationRewards != null) {
			SfLibAdPlacementManager.addAdIntegration(_integrationNameRewards, _integrationRewards);
		}
		
		// Add MediaBrix Block Integration
		SfLibAdPlacementManager.addAdIntegration(_integrationNameBlock, new SfLibAdIntegrationMbrixBlock());
	}

	// ################ MEDIABRIX DELEGATES ###################
	#region MEDIABRIX DELEGATES
	
	public void OnStarted(string status) {
		Debug.Log ("Sparrow: Mediabrix: OnStarted:" + status);
		_mbEngineStarted = true;
	}
	
	public void OnAdReady (string target) {
		Debug.Log ("Sparrow: Mediabrix: OnAdReady: " + target);
		_cacheMediabrixSuccess = true;
		
		// Ids are compared in the order encourage, rescue, rewards, so if two configured ids are
		// equal only the first receives the event. An unmatched target is only logged, though
		// _cacheMediabrixSuccess is set for any target.
		if (target.Equals (mbEncourageId)) {
			_integrationEncourage.onAdLoaded();
		} else if (target.Equals (mbRescueId)) {
			_integrationRescue.onAdLoaded();
		} else if (target.Equals (mbRewardsId)) {
			_integrationRewards.onAdLoaded();
		}
	}

	/// <summary>
	/// Only the rescue and rewards zones grant anything; a confirmation for the encourage zone is
	/// ignored.
	/// </summary>
	public void OnAdRewardConfirmation (string target) {
		if (target.Equals (mbRescueId)) {
			Debug.Log ("Sparrow: Mediabrix: OnAdRescueConfirmation for Zone: " + target);
			_integrationRescue.onReward ();
		} else if (target.Equals (mbRewardsId)) {
			Debug.Log ("Sparrow: Mediabrix: OnAdRewardConfirmation for Zone: " + target);
			_integrationRewards.onReward ();
		}
	}
	
	public void OnAdClosed (string target) {
		Debug.Log ("Sparrow: Mediabrix: OnAdClosed: " + target);
	}

	public void onRewardsDidChange (string target) {
		Debug.Log ("Sparrow: Mediabrix: onRewardsDidChange for Zone: " + target);
	}
	
	public void onAdDidClose (string target) {
		Debug.Log ("Sparrow: Mediabrix: onAdDidClose: " + target);
	}

	public void OnAdUnavailable (string target) {
		Debug.Log ("Sparrow: Mediabrix: OnAdUnavailable: " + target);
				
		// OnAdReady/OnSuccess is only called if there is an ad.
		// OnAdUnavailable is called if there isn't
		
		if (target.Equals (mbEncourageId)) {
			_integrationEncourage.onFailedToLoad();
		} else if (target.Equals (mbRescueId)) {
			_integrationRescue.onFailedToLoad();
		} else if (target.Equals (mbRewardsId)) {
			_integrationRewards.onFailedToLoad();
		}
	}

	#endregion
}
