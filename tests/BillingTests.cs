/*
 * Checks the in-app billing layer end to end. The constructor points every SfLibBillerManager
 * event at a handler that adds a tagged line to outcomes; each test boots the game, calls the
 * active biller directly, and compares outcomes, the log and the Unibill inventory JSON with
 * expected values. A purchase fails unless PayNextPurchase was called on Unibiller or
 * OnePF.OpenIAB just before it. The Nokia tests boot from a config whose store tag is swapped,
 * which puts the OpenIAB-based biller in place of Unibill.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using Unibill.Impl;
using UnityEngine;
using Xunit;

public class BillingTests : Harness
{
	readonly List<string> outcomes = new List<string>();

	public BillingTests()
	{
		// The events are static, so each test instance's constructor replaces the previous
		// handlers. outcomes then holds this test's events in arrival order, which the index
		// checks rely on; entry 0 is the ready event from boot.
		SfLibBillerManager.onBillerReady = result => outcomes.Add("ready " + result);
		SfLibBillerManager.onPurchaseComplete = (id, receipt) => outcomes.Add("complete " + id + " " + receipt);
		SfLibBillerManager.onPurchaseFailed = id => outcomes.Add("failed " + id);
		SfLibBillerManager.onPurchaseCancelled = id => outcomes.Add("cancelled " + id);
		SfLibBillerManager.onPurchaseRefunded = id => outcomes.Add("refunded " + id);
		SfLibBillerManager.onTransactionsRestored = success => outcomes.Add("restored " + success);
	}

	static SfLibBillerIntegration Biller { get { return SfLibBillerManager._biller; } }

	/// <summary>As the example's `buy ID`: asks the active biller and plays the frames that bring the answers.</summary>
	static bool Buy(string id)
	{
		bool underWay = Biller.DoInitiatePurchase(id);
		// The returned flag only says the request was accepted. These 0.1 seconds of frames let
		// replies that arrive on later frames reach outcomes before the caller looks.
		Engine.Run(0.1f);
		return underWay;
	}

	static bool Restore()
	{
		bool underWay = Biller.DoRestoreTransactions();
		Engine.Run(0.1f);
		return underWay;
	}

	/// <summary>
	/// Reads the file the Unibill start writes into the data folder. File.ReadAllText throws if the
	/// file is missing, so the Nokia test uses File.Exists instead.
	/// </summary>
	JObject Inventory() { return JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "unibillInventory.json.txt"))); }

	/// <summary>Boots with the Nokia store in the bundle config, as the README says to try it.</summary>
	void BootNokia()
	{
		string config = Path.Combine(AppContext.BaseDirectory, "Resources", "Sparrow", "config.xml");
		string original = File.ReadAllText(config);
		try
		{
			// The shared bundle config is edited on disk and written back in finally, even if Boot
			// throws, so later tests boot with GooglePlay again.
			File.WriteAllText(config, original.Replace("<GooglePlay/>", "<NokiaStore/>"));
			Boot();
		}
		finally { File.WriteAllText(config, original); }
		Assert.Equal(new[] { "ready SUCCESS" }, outcomes);
		outcomes.Clear();
	}

	[Fact]
	public void UnibillStartWritesTheInventoryAndSellsThroughIt()
	{
		Boot();
		JObject inventory = Inventory();
		Assert.Equal("GooglePlay", (string)inventory["androidBillingPlatform"]);
		JToken coins = inventory["purchasableItems"]["coins"], noAds = inventory["purchasableItems"]["noads"];
		Assert.Equal(new[] { "coins", "Consumable", "Coins", "gp.coins" }, new[] { (string)coins["@id"], (string)coins["@purchaseType"], (string)coins["name"], (string)coins["platforms"]["GooglePlay"]["GooglePlay.Id"] });
		Assert.Equal(new[] { "noads", "NonConsumable", "NoAds" }, new[] { (string)noAds["@id"], (string)noAds["@purchaseType"], (string)noAds["name"] });
		// noads has no GooglePlay id, so its GooglePlay entry is an empty object.
		Assert.Empty((JObject)noAds["platforms"]["GooglePlay"]);
		Assert.Equal(new[] { "ready SUCCESS" }, outcomes);

		Assert.True(Buy("coins"));
		// Nothing was paid for, so this first purchase fails.
		Assert.Equal("failed coins", outcomes[1]);
		Assert.Equal(0, Biller.GetPurchaseCount("coins"));
		Unibiller.PayNextPurchase();
		Assert.True(Biller.DoInitiatePurchase(SfLibBillerManager._purchases.Find(p => p._id == "noads")));
		Assert.Equal("complete noads " + Unibiller.GetPurchasableItemById("noads").receipt, outcomes[2]);
		Assert.Contains("orderId", outcomes[2]);
		Assert.Equal(1, Biller.GetPurchaseCount(SfLibBillerManager._purchases.Find(p => p._id == "noads")));
		Assert.True(Restore());
		Assert.Equal("restored True", outcomes[3]);
		Assert.Equal(new[] { "1", "Coins", "", "NoAds" }, new[] { Biller.GetPurchasePrice("coins"), Biller.GetPurchaseTitle("coins"), Biller.GetPurchasePrice("noads"), Biller.GetPurchaseTitle("noads") });
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void UnibillInventoryNamesTheAmazonPlatformForAnyStoreButGooglePlayAndEachStoresOverride()
	{
		Boot();
		Sparrow.GetInstance().androidStore = Sparrow.AndroidStore.Amazon;
		SfPurchase noAds = SfLibBillerManager._purchases.Find(p => p._id == "noads");
		// Switching on the Windows store overrides makes those ids appear in the inventory.
		// Initialise runs again so the file is rewritten with them and with the Amazon store.
		noAds._windowsPhone8AppStore._override = noAds._windowsAppStore._override = true;
		noAds._windowsPhone8AppStore._id = "wp8.noads";
		noAds._windowsAppStore._id = "w8.noads";
		SfLibBillerManager.Initialise(Sparrow.GetInstance());
		Assert.Equal("AmazonAppstore", (string)Inventory()["androidBillingPlatform"]);
		Assert.IsType<SfBillerIntegrationUnibill>(Biller);
		JToken platforms = Inventory()["purchasableItems"]["noads"]["platforms"];
		Assert.Equal("wp8.noads", (string)platforms["WindowsPhone8"]["WindowsPhone8.Id"]);
		Assert.Equal("w8.noads", (string)platforms["Windows8_1"]["Windows8_1.Id"]);
	}

	[Fact]
	public void NokiaStartMapsSkusAndSellsThroughOpenIAB()
	{
		BootNokia();
		Assert.IsType<SfBillerIntegrationNokia>(Biller);
		// Only coins has a Nokia SKU, so only coins is mapped, and no Unibill inventory is
		// written.
		Assert.False(File.Exists(Path.Combine(dataFolder, "unibillInventory.json.txt")));
		Assert.True(Logged("OpenIAB: coins is nokia.coins in " + OnePF.OpenIAB_Android.STORE_NOKIA));
		Assert.False(Logged("OpenIAB: noads is"));

		// The first purchase starts OpenIAB, then fails unpaid and is followed by an inventory
		// query.
		Assert.True(Buy("coins"));
		Assert.True(Logged("NokiaX - Init open iab"));
		Assert.Equal(new[] { "failed coins" }, outcomes);
		Assert.True(Logged("NokiaX - Query succceded"));

		OnePF.OpenIAB.PayNextPurchase();
		Debug.history.Clear();
		Assert.True(Buy("coins"));
		// OpenIAB completions carry an empty receipt.
		Assert.Equal("complete coins ", outcomes[1]);
		Assert.True(Logged("NokiaX - Consume succeeded"));
		Assert.True(Logged("NokiaX - Query succceded"));
		// coins is consumed after purchase, so its count returns to 0, while the non-consumable
		// noads stays at 1.
		Assert.Equal(0, Biller.GetPurchaseCount("coins"));

		OnePF.OpenIAB.PayNextPurchase();
		Assert.True(Buy("noads"));
		Assert.Equal("complete noads ", outcomes[2]);
		Assert.Equal(1, Biller.GetPurchaseCount("noads"));
		Assert.True(Restore());
		Assert.Equal("restored True", outcomes[3]);
		Assert.Equal(4, outcomes.Count);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void NokiaRestoresBeforeInitialisingAndFromIdle()
	{
		BootNokia();
		// A restore made before any purchase initialises OpenIAB itself; the second restore runs
		// from the idle state.
		Assert.True(Restore());
		Assert.True(Logged("NokiaX - Init open iab"));
		Assert.True(Restore());
		Assert.Equal(new[] { "restored True", "restored True" }, outcomes);
	}

	[Fact]
	public void NokiaRefusesAPurchaseOrRestoreWhileOneIsUnderWay()
	{
		BootNokia();
		Assert.True(Biller.DoInitiatePurchase("noads"));
		// While noads is pending, another purchase or a restore is refused. Once its frames have
		// run, a new purchase is accepted. Neither was paid for, so both fail.
		Assert.False(Biller.DoInitiatePurchase("coins"));
		Assert.False(Biller.DoRestoreTransactions());
		Engine.Run(0.1f);
		Assert.True(Biller.DoInitiatePurchase("coins"));
		Assert.False(Biller.DoInitiatePurchase("noads"));
		Engine.Run(0.1f);
		Assert.Equal(new[] { "failed noads", "failed coins" }, outcomes);
	}

	[Fact]
	public void NokiaReportsThePurchaseOrRestoreFailedWhenBillingIsNotSupported()
	{
		BootNokia();
		// OpenIAB is initialised again with an empty store map before the restore and before the
		// first purchase. The restore then reports False, and both purchases fail.
		OnePF.OpenIAB.init(new Dictionary<string, string>());
		Assert.True(Restore());
		Assert.Equal(new[] { "restored False" }, outcomes);
		OnePF.OpenIAB.init(new Dictionary<string, string>());
		Assert.True(Buy("noads"));
		Assert.Equal(new[] { "restored False", "failed noads" }, outcomes);
		Assert.True(Buy("coins"));
		Assert.Equal(new[] { "restored False", "failed noads", "failed coins" }, outcomes);
	}

	[Fact]
	public void EveryUnibillOutcomeReachesTheGameThroughTheManagersEvents()
	{
		Boot();
		SfBillerIntegrationUnibill biller = (SfBillerIntegrationUnibill)Biller;
		PurchasableItem coins = new PurchasableItem { Id = "coins", receipt = "r1" };
		// The Unibill handlers are called directly. Each forwards to the matching manager event
		// with the state name, or with the item id plus, for a completion, its receipt.
		biller.OnBillerReadyEvent(UnibillState.SUCCESS_WITH_ERRORS);
		biller.OnBillerReadyEvent(UnibillState.CRITICAL_ERROR);
		biller.OnPurchaseCompleteEvent(coins);
		biller.OnPurchaseFailedEvent(coins);
		biller.OnPurchaseCancelledEvent(coins);
		biller.OnPurchaseRefundedEvent(coins);
		biller.OnTransactionsRestoredEvent(false);
		Assert.Equal(new[] { "ready SUCCESS", "ready SUCCESS_WITH_ERRORS", "ready CRITICAL_ERROR", "complete coins r1", "failed coins", "cancelled coins", "refunded coins", "restored False" }, outcomes);
	}
}
