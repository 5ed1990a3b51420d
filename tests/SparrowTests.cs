/*
 * Exercises Sparrow's startup, its bundle and server settings, and the ad integrations and
 * placements. Settings copies the repository's server config, points its ad URL at a local ad.xml
 * and appends extra lines. AdXml then fills that ad.xml, so tests call Settings before AdXml, and
 * both before Boot or Restart. Results are read from the debug history, the logged requests (lines
 * starting "u: "), player prefs and the shared impression counter.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SparrowTests : Harness
{
	/// <summary>
	/// Starts _showClose at true, so the empty-app-id test can show that a showclose=false line
	/// leaves it untouched when the config is not active.
	/// </summary>
	public SparrowTests() { SfVungleConfig._showClose = true; }

	string WriteFile(string name, string text)
	{
		// Writes into the persistent data folder, which Harness sets to a fresh temporary folder
		// per test, and returns a file URL to the written file.
		string path = Path.Combine(Application.persistentDataPath, name);
		File.WriteAllText(path, text);
		return new Uri(path).AbsoluteUri;
	}

	/// <summary>The stub server's settings with the in-house ad server at our own ad XML, then the extra lines.</summary>
	void Settings(string extra)
	{
		// The replacement keeps the trailing "?" so that query parameters still append to the
		// local ad.xml URL. Writing an empty ad.xml here makes the file exist before any ad XML is
		// chosen.
		string settings = File.ReadAllText(Path.Combine(Repo, "stubs/server/config.txt")).Replace("http://127.0.0.1:8765/ad.xml?", WriteFile("ad.xml", "") + "?");
		Levels.configUrl = WriteFile("config.txt", settings + "\n" + extra);
	}

	/// <summary>
	/// Passing "" for size leaves out width and height, and the shown ad then takes the image's own
	/// size.
	/// </summary>
	void AdXml(string image, string size = "<width>320</width><height>480</height>")
	{
		WriteFile("ad.xml", "<ads><ad><image>" + image + "</image><url>http://landing.example/</url>" + size
			+ "<beacon1>" + Url("stubs/server/beacon1.txt") + "</beacon1><beacon2>" + Url("stubs/server/beacon2.txt") + "</beacon2></ad></ads>");
	}

	/// <summary>
	/// Resets the engine but not the data folder, so player prefs such as the boot count and the
	/// uid survive into the next boot.
	/// </summary>
	void Restart()
	{
		Engine.Reset();
		Levels.Register();
		Boot();
	}

	static SfAd Placement(string placement, SfAd.Rewards rewards, SfAd.CustomRewards custom, string vgUid, params string[] integrations)
	{
		SfAd ad = null;
		Engine.Build(() =>
		{
			ad = new GameObject("SfAd " + placement).AddComponent<SfAd>();
			ad.placement = placement;
			ad.rewards = rewards;
			ad.customRewards = custom;
			ad.vgUid = vgUid;
			// Virtual-good rewards grant this amount, which is why the reward tests expect 2 in
			// sf-vg-extralife.
			ad.vgAmount = 2;
			ad.integrations = integrations;
		});
		return ad;
	}

	static SfLibAdIntegration Integration(string name) { return SfLibAdPlacementManager.getAdIntegration(name); }
	static int Count(string text) { return Debug.history.Count(l => l.Contains(text)); }
	static string[] Requests() { return Debug.history.Where(l => l.StartsWith("u: ")).ToArray(); }
	static GameObject AdRoot() { return SfTeldanexAdsConfig._config.adRoot; }
	static GUITexture AdTexture() { return SfTeldanexAdsConfig._config.adTexture; }

	static void TapAndWait(string name)
	{
		Tap(name);
		Engine.Run(0.1f);
	}

	static void ReturnToMenu()
	{
		Tap("Tutorial");
		// Key raises a 0 s hold to one frame, so Escape is held for exactly one frame.
		Key(KeyCode.Escape, 0f);
		Engine.Run(0.1f);
	}

	[Fact]
	public void SparrowStartReadsBundleAndServerSettingsCountsBootsAndKeepsUid()
	{
		Boot();
		Sparrow sparrow = Sparrow.GetInstance();
		Assert.Equal(Sparrow.AndroidStore.GooglePlay, sparrow.androidStore);
		Assert.Equal("1.0", SparrowConfigIO._version);
		Assert.Equal(1, SparrowConfigIO._versionCode);
		// The first boot counts 1, and the Restart below raises it to 2 while keeping the same
		// uid.
		Assert.Equal(1, sparrow.GetBootCount());
		string uid = sparrow.GetUserUid();
		Assert.NotEmpty(uid);
		Assert.Equal("spriterunner-mbrix-app", SfLibUserData.GetConfig("sf-mbrix-appid", ""));
		Assert.Equal(25, SfLibUserData.GetConfigInt("sf-mbrix-reward", 0));
		Assert.NotNull(Integration("mbrix"));
		Assert.NotNull(Integration("lsf"));

		Restart();
		Assert.Equal(2, Sparrow.GetInstance().GetBootCount());
		Assert.Equal(uid, Sparrow.GetInstance().GetUserUid());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void BundleConfigTakesTheLastStoreFoundAndReadsANonNumericCodeAsZero()
	{
		// Edits the config copied next to the test binaries and restores it in finally, so that
		// the other tests read the original.
		string config = Path.Combine(AppContext.BaseDirectory, "Resources", "Sparrow", "config.xml");
		string original = File.ReadAllText(config);
		try
		{
			File.WriteAllText(config, "<CONFIG><STORE><NokiaStore/><Amazon/></STORE><BUNDLE_VERSION>2.5</BUNDLE_VERSION><BUNDLE_VERSION_CODE>7b</BUNDLE_VERSION_CODE></CONFIG>");
			SparrowConfigIO.Load();
			// With two store elements the loader keeps NokiaStore, and the non-numeric code "7b"
			// reads as 0.
			Assert.Equal(Sparrow.AndroidStore.NokiaStore, SparrowConfigIO._store);
			Assert.Equal("2.5", SparrowConfigIO._version);
			Assert.Equal(0, SparrowConfigIO._versionCode);
		}
		finally { File.WriteAllText(config, original); }
	}

	[Fact]
	public void ConfigSwitchedOffOrWithoutAppIdDestroysItselfAndRegistersNothing()
	{
		// Loads without running a frame, so the switchedOn flags are cleared before the config
		// objects start.
		Engine.LoadLevel("menu");
		foreach (SfMediabrixConfig c in Engine.Live<SfMediabrixConfig>()) c.switchedOn = false;
		foreach (SfVungleConfig c in Engine.Live<SfVungleConfig>()) c.switchedOn = false;
		foreach (SfTeldanexAdsConfig c in Engine.Live<SfTeldanexAdsConfig>()) c.switchedOn = false;
		Engine.Run(0.1f);
		Assert.Null(GameObject.Find("SfMediabrixConfig"));
		Assert.Null(GameObject.Find("SfVungleConfig"));
		Assert.Null(GameObject.Find("SfTeldanexAdsConfig"));
		Assert.False(Logged("MediabrixPlugin: Initialize"));
		Assert.Null(Integration("lsf"));
		Assert.Null(Integration("ls"));

		// Empty app ids remove those configs and register none of their integrations, while lsf,
		// which does not depend on them, stays registered.
		Settings("sf-mbrix-appid=\nsf-vungle-appid=\nsf-vungle-showclose=false");
		Restart();
		Assert.Null(GameObject.Find("SfMediabrixConfig"));
		Assert.Null(GameObject.Find("SfVungleConfig"));
		Assert.True(SfVungleConfig._showClose);
		foreach (string name in new[] { "mbrix", "mbrix-rescue", "mbrix-rewards", "mbrix-block" }) Assert.Null(Integration(name));
		Assert.NotNull(Integration("lsf"));
	}

	[Fact]
	public void MediabrixStartsRegistersItsZonesAndServesTheMenuAdOnReturn()
	{
		Boot();
		Assert.True(Logged("MediabrixPlugin: Initialize http://mobile.mediabrix.com/v2/manifest app spriterunner-mbrix-app"));
		Assert.True(SfMediabrixConfig._mbEngineStarted);
		// Each of the four zones is registered under its own name, and no ad has been shown yet.
		foreach (string name in new[] { "mbrix", "mbrix-rescue", "mbrix-rewards", "mbrix-block" }) Assert.Equal(name, Integration(name).getName());
		Assert.Equal(0, SfAd.impressionCount);

		// Every return to the menu loads and shows one ad through the plugin, without any
		// ad-server request.
		ReturnToMenu();
		Assert.Equal(1, Count("MediabrixPlugin: Load zone-encourage"));
		Assert.Equal(1, Count("MediabrixPlugin: Show zone-encourage"));
		Assert.Equal(1, SfAd.impressionCount);
		ReturnToMenu();
		Assert.Equal(2, Count("MediabrixPlugin: Load zone-encourage"));
		Assert.Equal(2, SfAd.impressionCount);
		Assert.Empty(Requests());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void EncourageSupportsOnlyAdsWithoutRewards()
	{
		Boot();
		SfLibAdIntegration encourage = Integration("mbrix");
		// Only full-screen ads with no rewards of either kind are supported.
		Assert.True(encourage.checkSupport(SfAd.AdType.FullScreen, SfAd.Rewards.None, SfAd.CustomRewards.None, null, 0));
		Assert.False(encourage.checkSupport(SfAd.AdType.FullScreen, SfAd.Rewards.VirtualCurrency, SfAd.CustomRewards.None, null, 0));
		Assert.False(encourage.checkSupport(SfAd.AdType.FullScreen, SfAd.Rewards.None, SfAd.CustomRewards.VirtualGood, "extralife", 1));
		Assert.False(encourage.checkSupport(SfAd.AdType.MoreApps, SfAd.Rewards.None, SfAd.CustomRewards.None, null, 0));
	}

	[Fact]
	public void RescueShowsOnlyForAnExistingVirtualGoodAndGrantsItOnConfirmation()
	{
		Boot();
		// The rescue zone grants the existing good "extralife" by vgAmount (2). A placement naming
		// an unknown good is never shown, so the count stays at 1.
		Placement("rescue", SfAd.Rewards.VirtualCurrency, SfAd.CustomRewards.VirtualGood, "extralife", "mbrix-rescue").ShowAd();
		Engine.Run(0.1f);
		Assert.Equal(2, PlayerPrefs.GetInt("sf-vg-extralife", 0));
		Assert.Equal(1, SfAd.impressionCount);

		Placement("unknown", SfAd.Rewards.VirtualCurrency, SfAd.CustomRewards.VirtualGood, "nothing", "mbrix-rescue").ShowAd();
		Engine.Run(0.1f);
		Assert.Equal(1, Count("MediabrixPlugin: Show zone-rescue"));
		Assert.Equal(1, SfAd.impressionCount);
	}

	[Fact]
	public void RewardsGrantsServerCurrencyWithoutCustomRewardAndTheGoodWithOne()
	{
		Boot();
		Placement("currency", SfAd.Rewards.VirtualCurrency, SfAd.CustomRewards.None, null, "mbrix-rewards").ShowAd();
		Engine.Run(0.1f);
		// The currency reward is the server's sf-mbrix-reward value, 25. The good placement adds
		// the good and leaves the balance unchanged.
		Assert.Equal(25, PlayerPrefs.GetInt("sf-vc-balance", 0));
		Placement("good", SfAd.Rewards.VirtualCurrency, SfAd.CustomRewards.VirtualGood, "extralife", "mbrix-rewards").ShowAd();
		Engine.Run(0.1f);
		Assert.Equal(2, PlayerPrefs.GetInt("sf-vg-extralife", 0));
		Assert.Equal(25, PlayerPrefs.GetInt("sf-vc-balance", 0));
		Assert.Equal(2, SfAd.impressionCount);
		SfLibAdIntegration rewards = Integration("mbrix-rewards");
		rewards.cacheAd("early", SfAd.AdType.FullScreen, SfAd.Rewards.VirtualCurrency, SfAd.CustomRewards.None, null, 0);
		Engine.Run(0.1f);
		// A cacheAd made after the first request has had a frame is refused, with "no ad placement
		// late" logged.
		rewards.cacheAd("late", SfAd.AdType.FullScreen, SfAd.Rewards.VirtualCurrency, SfAd.CustomRewards.None, null, 0);
		Assert.True(Logged("no ad placement late"));
	}

	[Fact]
	public void BlockCanShowOnlyOnceMediabrixHasHadAnAd()
	{
		Boot();
		SfLibAdIntegration block = Integration("mbrix-block");
		// The block integration refuses both checks until the encourage integration has cached an
		// ad.
		Assert.False(block.checkSupport(SfAd.AdType.FullScreen, SfAd.Rewards.None, SfAd.CustomRewards.None, null, 0));
		Assert.False(block.canShowAd("menu", SfAd.AdType.FullScreen, SfAd.Rewards.None, SfAd.CustomRewards.None, null, 0));
		Integration("mbrix").cacheAd("menu", SfAd.AdType.FullScreen, SfAd.Rewards.None, SfAd.CustomRewards.None, null, 0);
		Engine.Run(0.1f);
		Assert.True(block.checkSupport(SfAd.AdType.FullScreen, SfAd.Rewards.None, SfAd.CustomRewards.None, null, 0));
		Assert.True(block.canShowAd("menu", SfAd.AdType.FullScreen, SfAd.Rewards.None, SfAd.CustomRewards.None, null, 0));
	}

	[Fact]
	public void PendingMediabrixRequestFailsOnceExpiredAndIsMadeAgain()
	{
		// Maps the rewards zone onto zone-encourage, so its load shows up under that name.
		Settings("sf-mbrix-rewards-id=zone-encourage");
		Boot();
		SfAd ad = Placement("pending", SfAd.Rewards.VirtualCurrency, SfAd.CustomRewards.None, null, "mbrix-rewards");
		ad.ShowAd();
		// Still pending at 4.5 s with no failure logged. By 5.1 s the request has expired, and
		// ShowAd reports the cache failure.
		Engine.Run(4.5f);
		ad.ShowAd();
		Assert.False(Logged("cache failed at mbrix-rewards"));
		Engine.Run(0.6f);
		ad.ShowAd();
		Assert.True(Logged("cache failed at mbrix-rewards"));
		Assert.Equal(1, Count("MediabrixPlugin: Load zone-encourage"));
		// Once the expired request has failed, the next ShowAd loads again, making two loads and
		// still no impression.
		ad.ShowAd();
		Assert.Equal(2, Count("MediabrixPlugin: Load zone-encourage"));
		Assert.Equal(0, SfAd.impressionCount);
	}

	[Fact]
	public void VungleTakesItsSettingsFromTheServer()
	{
		Settings("sf-vungle-showclose=false\nsf-vungle-reward=7\nsf-vungle-vctitle=Coins?\nsf-vungle-cancel=Later");
		Boot();
		Assert.NotNull(GameObject.Find("SfVungleConfig"));
		Assert.False(SfVungleConfig._showClose);
		Assert.Equal(7, SfVungleConfig._vcReward);
		Assert.Equal("Coins?", SfVungleConfig._confirmVCTitle);
		Assert.Equal("Later", SfVungleConfig._confirmNo);
		// Lines the server sends override the defaults, and the unsent confirm-yes text keeps
		// "Yes".
		Assert.Equal("Yes", SfVungleConfig._confirmYes);
	}

	[Fact]
	public void PlacementShowsAtOnceThroughTheFirstIntegrationThatCanShow()
	{
		Boot();
		Integration("mbrix").cacheAd("first", SfAd.AdType.FullScreen, SfAd.Rewards.None, SfAd.CustomRewards.None, null, 0);
		Engine.Run(0.1f);
		// Integrations are tried in list order. The first two cannot show without a cached ad, and
		// no ad-server request is made before the third shows the cached ad.
		Placement("first", SfAd.Rewards.None, SfAd.CustomRewards.None, null, "mbrix-rewards", "lsf", "mbrix").ShowAd();
		Assert.Equal(1, Count("MediabrixPlugin: Show zone-encourage"));
		Assert.Empty(Requests());
		Assert.False(Logged("MediabrixPlugin: Load zone-rewards"));
		Assert.Equal(1, SfAd.impressionCount);
	}

	[Fact]
	public void MoreGamesRequestsTheServedAdAndShowsItCentredWithBeacons()
	{
		Settings("");
		AdXml(Url("stubs/server/ad.png"));
		Boot();
		TapAndWait("MoreGames");
		string uid = Sparrow.GetInstance().GetUserUid();
		Assert.Equal("app=spriterunner&uid=" + uid + "&v=1&w=800&h=480&dui=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier) + "&dm=" + WWW.EscapeURL(SystemInfo.deviceModel)
			+ "&dn=" + WWW.EscapeURL(SystemInfo.deviceName) + "&t=m&prio=b&p=moregames&bc=1&ic=1", Requests().Single().Split('?')[1]);
		Assert.True(AdRoot().activeSelf);
		// The inset centres the 320 by 480 ad: −320 / 2 = −160 and −480 / 2 = −240.
		Assert.Equal(new Rect(-160, -240, 320, 480), AdTexture().pixelInset);
		Assert.Equal(32, AdTexture().texture.width);
		Assert.Equal(1, PlayerPrefs.GetInt("sf-adactive", 0));
		Assert.True(Logged("beacon1 called") && Logged("beacon2 called"));
		Assert.Equal(1, SfAd.impressionCount);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void CachedAdServesWithoutRequestTakesTheImageSizeAndIsGoneAfterShow()
	{
		Settings("");
		AdXml(Url("stubs/server/ad.png"), "");
		Boot();
		Integration("lsf").cacheAd("p", SfAd.AdType.FullScreen, SfAd.Rewards.None, SfAd.CustomRewards.None, null, 0);
		Engine.Run(0.1f);
		SfLibAdIntegration backfill = Integration("ls");
		backfill.cacheAd("p", SfAd.AdType.FullScreen, SfAd.Rewards.None, SfAd.CustomRewards.None, null, 0);
		Assert.True(backfill.canShowAd("p", SfAd.AdType.FullScreen, SfAd.Rewards.None, SfAd.CustomRewards.None, null, 0));
		// ls can show the ad that lsf cached without making its own request. After the show the ad
		// is used up, and caching again makes a second request.
		Assert.Single(Requests());
		backfill.showAd("p", SfAd.AdType.FullScreen, SfAd.Rewards.None, SfAd.CustomRewards.None, null, 0);
		// With no size in the XML, the 32 by 48 image's own size gives the inset (−16, −24, 32,
		// 48).
		Assert.Equal(new Rect(-16, -24, 32, 48), AdTexture().pixelInset);
		Assert.False(backfill.canShowAd("p", SfAd.AdType.FullScreen, SfAd.Rewards.None, SfAd.CustomRewards.None, null, 0));
		backfill.cacheAd("p", SfAd.AdType.FullScreen, SfAd.Rewards.None, SfAd.CustomRewards.None, null, 0);
		Engine.Run(0.1f);
		Assert.Equal(2, Requests().Length);
	}

	[Fact]
	public void InHouseAdFailuresReportCacheFailedWithTheirCodes()
	{
		Settings("");
		Boot();
		string brokenGif = WriteFile("broken.gif", "GIF89a broken frames");
		// Each ad.xml content or image URL is paired with the error code expected in the log. Code
		// 0 expects no error event, though both integrations still give up.
		var cases = new[] {
			Tuple.Create("", 2), Tuple.Create("<ads><ad>", 3), Tuple.Create("<ads/>", 4),
			Tuple.Create("<ads><ad><image>" + Url("stubs/server/ad.png") + "</image></ad></ads>", 0),
			Tuple.Create(new Uri(Path.Combine(dataFolder, "missing.png")).AbsoluteUri, 8), Tuple.Create(Url("stubs/server/beacon1.txt"), 6), Tuple.Create(brokenGif, 7) };
		foreach (var c in cases)
		{
			Debug.history.Clear();
			// file: URLs are wrapped as an ad's image by AdXml. Any other string becomes the whole
			// ad.xml.
			if (c.Item1.StartsWith("file:")) AdXml(c.Item1);
			else WriteFile("ad.xml", c.Item1);
			Placement("fail" + c.Item2, SfAd.Rewards.None, SfAd.CustomRewards.None, null, "lsf", "ls").ShowAd();
			Engine.Run(0.1f);
			// Each case makes one request per integration (lsf, then ls), and both requests fail.
			Assert.Equal(2, Requests().Length);
			Assert.Equal(c.Item2 == 0 ? 0 : 2, Count("event sf-lsad-error"));
			Assert.Equal(c.Item2 == 0 ? 0 : 2, Count(" code=" + c.Item2));
			Assert.True(Logged("no ad available, giving up"));
		}
		Assert.False(AdRoot().activeSelf);
		Assert.Equal(0, SfAd.impressionCount);
	}

	[Fact]
	public void GifAdPlaysItsFramesThroughTheHandler()
	{
		Settings("");
		AdXml(Url("stubs/server/ad.gif"));
		Boot();
		TapAndWait("MoreGames");
		LsAdHandler handler = AdTexture().GetComponent<LsAdHandler>();
		Assert.True(AdRoot().activeSelf);
		// The handler decodes two frames. It shows frame 0 first, moves to frame 1 after frame 0's
		// delay, and wraps back to frame 0 after frame 1's delay.
		Assert.Equal(2, handler._currentGif._frames.Count);
		Engine.Step();
		Assert.Same(handler._currentGif._frames[0], AdTexture().texture);
		Engine.Run(handler._currentGif._delays[0] + 0.05f);
		Assert.Same(handler._currentGif._frames[1], AdTexture().texture);
		Engine.Run(handler._currentGif._delays[1]);
		Assert.Same(handler._currentGif._frames[0], AdTexture().texture);
	}

	[Fact]
	public void TapOnTheShownAdOpensItsLinkAndClosesIt()
	{
		Settings("");
		AdXml(Url("stubs/server/ad.png"));
		Boot();
		TapAndWait("MoreGames");
		Tap("Ad");
		Assert.Equal("http://landing.example/", Application.lastOpenedURL);
		Assert.False(AdRoot().activeSelf);
		// Reading with a default of 1 shows that sf-adactive was actually written as 0.
		Assert.Equal(0, PlayerPrefs.GetInt("sf-adactive", 1));
	}

	[Fact]
	public void MenuMoreGamesAndGameOverAdsComeFromTheAdServer()
	{
		UnityEngine.Random.seed = 3;
		// With the plugin unavailable, the menu ad falls back to the ad server. The ic counter in
		// the requests rises 1, 2, 3 across menu, moregames and gameover.
		MediabrixPlugin.adsUnavailable = true;
		Settings("");
		AdXml(Url("stubs/server/ad.png"));
		Boot();
		ReturnToMenu();
		Assert.True(Logged("OnAdUnavailable zone-encourage"));
		Assert.Contains("&t=i&prio=f&p=menu&bc=1&ic=1", Requests()[0]);
		Assert.True(AdRoot().activeSelf);
		Tap("Ad");
		TapAndWait("MoreGames");
		Assert.Contains("&t=m&prio=b&p=moregames&bc=1&ic=2", Requests()[1]);
		Tap("Ad");

		Tap("Start");
		Engine.Run(1.1f);
		Tap("Instructions");
		// Waits up to 120 × 0.5 = 60 s of play for the player to lose and the game-over ad to
		// appear.
		for (int i = 0; i < 120 && !AdRoot().activeSelf; i++) Engine.Run(0.5f);
		Assert.Contains("&t=i&prio=f&p=gameover&bc=1&ic=3", Requests()[2]);
		Assert.True(AdRoot().activeSelf);
		Assert.Equal(3, SfAd.impressionCount);
		Assert.Empty(Engine.errors);
	}
}
