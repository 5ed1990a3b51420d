/*
 * On SfStart, removes its own GameObject when switched off or when no app id is configured.
 * Otherwise it overrides the inspector values with SfLibUserData config and copies them into the
 * static fields.
 */
using UnityEngine;

public class SfVungleConfig : MonoBehaviour
{
	/// <summary>
	/// The statics keep these defaults, and null strings, when the object destroys itself before
	/// the copy.
	/// </summary>
	public static int _vcReward=10;
	public static string _confirmVCTitle;
	public static string _confirmVCDescription;
	public static string _confirmVGTitle;
	public static string _confirmVGDescription;
	public static string _confirmYes;
	public static string _confirmNo;
	public static bool _showClose=true;
	
	public bool switchedOn = true;
	public int vcReward = 10;
	
	public string confirmVCTitle="Earn ##vc-name##?";
	public string confirmVCDescription="Would you like to watch a short video to earn ##amount## ##vc-name##?";
	public string confirmVGTitle="Earn a reward?";
	public string confirmVGDescription="Would you like to watch a short video to earn ##amount## ##vg-name##(s)?";
	public string confirmYes="Yes";
	public string confirmNo="No";
	
	string _integrationName = "vungle";
	string _integrationNamePrompt = "vungle-prompt";
	
	void SfStart() {
		//Destroy myself if off
		string pubAppId;
		
		pubAppId = string.Empty;
		pubAppId = SfLibUserData.GetConfig("sf-vungle-appid",string.Empty);
		
		if (!switchedOn ||
		    pubAppId == null ||
		    pubAppId.Length == 0) {
			
			Destroy(gameObject);
			return;
		}
		// Only the exact string "false" clears _showClose; any other value leaves it unchanged.
		if (SfLibUserData.GetConfig("sf-vungle-showclose","true")=="false")
			_showClose=false;
		
		// Each lookup is passed the current inspector value as its fallback.
		vcReward = SfLibUserData.GetConfigInt("sf-vungle-reward",vcReward);
		
		confirmVCTitle = SfLibUserData.GetConfig("sf-vungle-vctitle",confirmVCTitle);
		confirmVCDescription = SfLibUserData.GetConfig("sf-vungle-vcdescr",confirmVCDescription);
		confirmVGTitle = SfLibUserData.GetConfig("sf-vungle-vgtitle",confirmVGTitle);
		confirmVGDescription = SfLibUserData.GetConfig("sf-vungle-vgdescr",confirmVGDescription);
		confirmYes = SfLibUserData.GetConfig("sf-vungle-confirm",confirmYes);
		confirmNo = SfLibUserData.GetConfig("sf-vungle-cancel",confirmNo);
		// The statics are set only after all overrides, so they hold the final values.
		_vcReward = vcReward;
		_confirmVCTitle = confirmVCTitle;
		_confirmVCDescription = confirmVCDescription;
		_confirmVGTitle = confirmVGTitle;
		_confirmVGDescription = confirmVGDescription;
		_confirmYes = confirmYes;
		_confirmNo = confirmNo;
	}
}
