/*
 * Ad integration registered as "mbrix-block" that loads and shows nothing itself. Both
 * checkSupport and canShowAd just return the shared flag SfMediabrixConfig._cacheMediabrixSuccess,
 * so its availability follows whatever code sets that flag.
 */
using UnityEngine;

public class SfLibAdIntegrationMbrixBlock:SfLibAdIntegration {
	

	public SfLibAdIntegrationMbrixBlock():base() {}	
	public override string getName() {
		return "mbrix-block";
	}
	
	public override bool checkSupport(SfAd.AdType tp, 
	                                  SfAd.Rewards rw, 
	                                  SfAd.CustomRewards customRw, 
	                                  string vgUid, 
	                                  int vgAmount) 
	{
		Debug.Log (" Sparrow: Mediabrix BLOCK: Check Support: Returning " + SfMediabrixConfig._cacheMediabrixSuccess);
		return SfMediabrixConfig._cacheMediabrixSuccess;
	}
	
	/// <summary>
	/// Empty, so no load is made and no cache or cache-failed callback is fired for this placement.
	/// </summary>
	public override void cacheAd(string placement, SfAd.AdType tp, 
	                             SfAd.Rewards rw, 
	                             SfAd.CustomRewards customRw, 
	                             string vgUid, 
	                             int vgAmount) 
	{
	}
	
	/// <summary>
	/// Also empty, so no show-done callback is fired.
	/// </summary>
	public override void showAd(string placement, SfAd.AdType tp, 
	                            SfAd.Rewards rw, 
	                            SfAd.CustomRewards customRw, 
	                            string vgUid, 
	                            int vgAmount) {
	}
	
	/// <summary>
	/// Ignores the placement, type and reward arguments; the answer is the same shared flag that
	/// checkSupport reports.
	/// </summary>
	public override bool canShowAd(string placement, SfAd.AdType tp, 
	                               SfAd.Rewards rw, 
	                               SfAd.CustomRewards customRw, 
	                               string vgUid, 
	                               int vgAmount) 
	{
		Debug.Log (" Sparrow: Mediabrix BLOCK: canShowAd: Returning " + SfMediabrixConfig._cacheMediabrixSuccess);
		return SfMediabrixConfig._cacheMediabrixSuccess;
	}
}
