/*
 * Generates the Unibill inventory file from SfLibBillerManager._purchases, then hands back a new
 * SfBillerIntegrationUnibill. BuildJsonFile fills the top-level settings from the inspector fields
 * and Sparrow's Android store choice, and adds one entry per purchase built by PurchaseToDict. It
 * then encodes the whole tree with MiniJSON and writes it under Application.persistentDataPath.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Unibill.Impl;

public class SfUnibillConfig : MonoBehaviour
{
	Sparrow _sparrow;
	SfBillerIntegrationUnibill _biller;
	
    public string _IOS_SKU = "1";
    public string _GooglePlayPublicKey = "[Your Key]";
    public bool _useAmazonSandbox = true;
	public bool	_useWP8MockingFramework = false;
	public bool	_useW8MockingFramework = false;	
	
    /// <summary>
    /// The file is written before the biller is constructed, so it is in place before DoInitialise
    /// starts Unibiller.
    /// </summary>
    public SfBillerIntegrationUnibill Initialize()
	{                
		BuildJsonFile(SfLibBillerManager._purchases);
		_biller = new SfBillerIntegrationUnibill();
		return _biller;
	}
	
	void BuildJsonFile(List<SfPurchase> items)
	{
		_sparrow = Sparrow.GetInstance();
		
		string billingPlatform;
		// Any Android store other than GooglePlay is written as AmazonAppstore.
		if(_sparrow.androidStore == Sparrow.AndroidStore.GooglePlay)
		{
			billingPlatform = "GooglePlay";
		}
		else
		{
			billingPlatform = "AmazonAppstore";
		}
		
		string jsonString;		
		Dictionary<string,object>jsonDictionary = new Dictionary<string, object>();
		Dictionary<string,object>purchasableItemsDictionary = new Dictionary<string, object>();
		Dictionary<string,object>currenciesDictionary = new Dictionary<string, object>();
        jsonDictionary.Add("iOSSKU",_IOS_SKU);
	    jsonDictionary.Add("androidBillingPlatform",billingPlatform);
		jsonDictionary.Add("GooglePlayPublicKey",_GooglePlayPublicKey);
		jsonDictionary.Add("useAmazonSandbox",_useAmazonSandbox?true:false);
		jsonDictionary.Add("UseWP8MockingFramework",_useWP8MockingFramework?true:false);
		// Hosted configuration is always off with a null URL, and the Samsung settings are fixed.
		jsonDictionary.Add("useHostedConfig",false);
		jsonDictionary.Add("hostedConfigUrl",null);
		jsonDictionary.Add("UseWin8_1Sandbox",_useW8MockingFramework?true:false);
		jsonDictionary.Add("samsungAppsMode","PRODUCTION");
		jsonDictionary.Add("samsungAppsItemGroupId",string.Empty);
		foreach(SfPurchase item in items)
		{			
			// Entries are keyed by _id, so two purchases with the same _id make Dictionary.Add
			// throw and the file is not written.
			purchasableItemsDictionary.Add(item._id,PurchaseToDict(item));
		}
		
		jsonDictionary.Add("purchasableItems",purchasableItemsDictionary);
		// The currencies section is always written empty.
		jsonDictionary.Add("currencies",currenciesDictionary);
		jsonString = MiniJSON.jsonEncode(jsonDictionary);		
		// Replaces any earlier file; Encoding.UTF8.GetBytes emits no byte-order mark.
		File.WriteAllBytes(Application.persistentDataPath+"/unibillInventory.json.txt",Encoding.UTF8.GetBytes(jsonString));
	}

	/// <summary>
	/// Every platform key is always present. A platform's dictionary holds an id only when that
	/// store's _override flag is set; otherwise it stays empty.
	/// </summary>
	Dictionary<string,object> PurchaseToDict(SfPurchase item)
	{		         
		Dictionary<string,object> purchaseDict = new Dictionary<string, object>();
		Dictionary<string,object> platformDict = new Dictionary<string, object>();
		Dictionary<string,object> googlePlayAppStore = new Dictionary<string, object>();
		Dictionary<string,object> amazonAppStore = new Dictionary<string, object>();
		Dictionary<string,object> samsungAppsAppStore = new Dictionary<string, object>();
		Dictionary<string,object> appleAppStore = new Dictionary<string, object>();
		Dictionary<string,object> macAppStore = new Dictionary<string, object>();
		Dictionary<string,object> windowsPhone8AppStore = new Dictionary<string, object>();
		Dictionary<string,object> windowsAppStore = new Dictionary<string, object>();
		Dictionary<string,object> unityEditorAppStore = new Dictionary<string, object>();
		
		purchaseDict.Add("@id",item._id);
		purchaseDict.Add("@purchaseType",item._consumable?"Consumable":"NonConsumable");
		// Both the name and the description come from the GameObject name.
		purchaseDict.Add("name",item.gameObject.name);
		purchaseDict.Add("description",item.gameObject.name);

		if(item._googlePlay._override)
		{
			googlePlayAppStore.Add("GooglePlay.Id",item._googlePlay._id);
			// GooglePlay entries get a fixed price of "1" and the en_US locale; Apple entries get
			// price tier 1 and an empty screenshot path.
			googlePlayAppStore.Add("priceInLocalCurrency","1");
			googlePlayAppStore.Add("defaultLocale","en_US");
		}
		platformDict.Add("GooglePlay",googlePlayAppStore);
		
		if(item._amazonAppStore._override)
		{
			amazonAppStore.Add("AmazonAppstore.Id",item._amazonAppStore._id);
		}
		platformDict.Add("AmazonAppstore",amazonAppStore);
		// SamsungApps, like UnityEditor below, is always an empty dictionary.
		platformDict.Add("SamsungApps",samsungAppsAppStore);
		
		if(item._appleAppStore._override)
		{
			appleAppStore.Add("AppleAppStore.Id",item._appleAppStore._id);			
			appleAppStore.Add("appleAppStorePriceTier","1");
			appleAppStore.Add("screenshotPath",string.Empty);
		}
		platformDict.Add("AppleAppStore",appleAppStore);

		if(item._macAppStore._override)
		{
			macAppStore.Add("MacAppStore.Id",item._macAppStore._id);
		}
		platformDict.Add("MacAppStore",macAppStore);
		
		if(item._windowsPhone8AppStore._override)
		{
			windowsPhone8AppStore.Add("WindowsPhone8.Id",item._windowsPhone8AppStore._id);
		}
		platformDict.Add("WindowsPhone8",windowsPhone8AppStore);
		
		if(item._windowsAppStore._override)
		{
			windowsAppStore.Add("Windows8_1.Id",item._windowsAppStore._id);
		}
		platformDict.Add("Windows8_1",windowsAppStore);

		platformDict.Add("UnityEditor",unityEditorAppStore);
		
		purchaseDict.Add("platforms",platformDict);
		
		return purchaseDict;
	}
}
