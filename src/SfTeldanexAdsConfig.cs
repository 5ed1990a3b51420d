/*
 * Requests image ads from a configured ad server, caches one ad per placement and shows it on a
 * GUITexture. SfStart stores this component in the static _config and registers two integrations.
 * loadAd skips the network for a cached placement and otherwise runs loadAdAsync. That coroutine
 * fetches an XML description, downloads the image, decodes it as a GIF or a texture, stores it and
 * reports to the callback integration. ShowAd displays and drops the cached entry, marks an ad
 * active in PlayerPrefs and fires the tracking beacons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System;

public class SfTeldanexAdsConfig : MonoBehaviour {

	public bool switchedOn = true;

	/// <summary>
	/// The default ends in '?', so getServerRequestURL appends parameters directly; config key
	/// sf-lsadserver may replace it.
	/// </summary>
	private string baseURL = "http://adserver.example/ads/sparrow/?";

	public GUITexture adTexture;
	public GameObject adRoot;

	/// <summary>
	/// One cached ad, holding either _gif or texture but never both. Width and height come from the
	/// XML, or from the image itself when the XML gives 0 or nothing.
	/// </summary>
	private class LSADCACHE {
		public LgGIF.Image _gif;
		public Texture2D texture;
		public string link;
		public int width;
		public int height;
		public string beacon1;
		public string beacon2;
	}

	/// <summary>
	/// Keyed by placement. A successful load replaces the entry, and ShowAd removes it whether or
	/// not anything was displayed.
	/// </summary>
	private Dictionary<string, LSADCACHE> adCache = new Dictionary<string, LSADCACHE>();

	public static SfTeldanexAdsConfig _config;
	public static string lastLink;

	/// <summary>
	/// PlayerPrefs flag set to 0 in SfStart and to 1 whenever ShowAd displays an ad.
	/// </summary>
	public static bool IsAdActive() {
		return (PlayerPrefs.GetInt ("sf-adactive", 0) == 1);
	}

	void SfStart () {
		baseURL = SfLibUserData.GetConfig ("sf-lsadserver", baseURL);

		if (!switchedOn) {
			Destroy (gameObject);
		} else {
			PlayerPrefs.SetInt ("sf-adactive", 0);

			_config = this;

			// The two integrations differ only in the bool passed to their constructor.
			SfLibAdPlacementManager.addAdIntegration ("lsf", new SfAdIntegrationTeldanexAds (true));
			SfLibAdPlacementManager.addAdIntegration ("ls", new SfAdIntegrationTeldanexAds (false));
		}
	}

	/// <summary>
	/// Without a Sparrow instance, the app id and uid are empty and the boot count is 1. Only the
	/// device id, model and name are escaped; appId, uid and placement are appended as given.
	/// Example: a FullScreen frontfill request for placement menu ends with
	/// t=i&amp;prio=f&amp;p=menu.
	/// </summary>
	string getServerRequestURL(string placement, SfAd.AdType at, bool isFrontfill) {
		string appId = string.Empty;
		string uid = string.Empty;
		Sparrow.AndroidStore astore = Sparrow.AndroidStore.GooglePlay;
		int bootcount = 1;

		Sparrow s = Sparrow.GetInstance ();
		if (s != null) {
			appId = s.teldanexId;
			uid = s.GetUserUid ();
			astore = s.androidStore;
			bootcount = s.GetBootCount ();
		} 

		string url = baseURL;

		// App
		url += "app=" + appId;
		// UId
		url += "&uid=" + uid + "&v=" + SparrowConfigIO._versionCode;
		// Device
		url += "&w=" + Screen.width + "&h=" + Screen.height;	// Screen-Size
		url += "&dui=" + WWW.EscapeURL (SystemInfo.deviceUniqueIdentifier);
		url += "&dm=" + WWW.EscapeURL (SystemInfo.deviceModel);
		url += "&dn=" + WWW.EscapeURL (SystemInfo.deviceName);
		// Add.Type
		url += "&t=" + ((at == SfAd.AdType.FullScreen) ? "i" : "m");
		// Priority
		url += "&prio=" + ((isFrontfill) ? "f" : "b");
		// AdPlacement
		url += "&p=" + placement;
		// Boot/Impressioncount
		url += "&bc=" + bootcount;
		// Sends one more than SfAd.impressionCount, so with 4 impressions so far it sends ic=5.
		url += "&ic=" + (SfAd.impressionCount + 1);	

		Debug.Log ("u: " + url);

		return url;
	}

	/// <summary>
	/// A cached placement completes at once without a request; otherwise the coroutine runs on this
	/// component and reports later through the callback.
	/// </summary>
	public void loadAd(string placement, SfAd.AdType at, bool isFrontfill, SfAdIntegrationTeldanexAds callback) {
		LSADCACHE cachedAd;
		if (adCache.TryGetValue (placement, out cachedAd)) {
			callback.onCacheDone (placement);
		} else {
			StartCoroutine (loadAdAsync (placement, at, isFrontfill, callback));
		}
	}

	/// <summary>
	/// Logs and tracks a failure with a code naming the failing step: 1 request error, 2 empty
	/// body, 3 unparsable XML, 4 no ad node, 5 image not done, 6 no texture, 7 GIF decode failed, 8
	/// image request error.
	/// </summary>
	private void TrackAdError(string plc, WWW w, int internalCode) {
		Sparrow s = Sparrow.GetInstance ();
		if (s != null) {
			Debug.Log ("ls ad error: WWW: "+((w != null) ? w.error : string.Empty) + " / IC: " + internalCode);
			s.TrackEvent ("sf-lsad-error", 
				"WWW.error", (w != null) ? w.error : string.Empty, 
				"code", internalCode
			);
		}
	}


	IEnumerator loadAdAsync(string placement, SfAd.AdType at, bool isFrontfill, SfAdIntegrationTeldanexAds callback) {
		string url = getServerRequestURL (placement, at, isFrontfill);
		string data = string.Empty;

		// call XML
		bool doOneLoopForBreak = true;
		while (doOneLoopForBreak) {
			WWW wwwXML = new WWW (url);
			yield return wwwXML;

			// DONE?
			if (wwwXML.isDone && wwwXML.error == null) {
				data = wwwXML.text;
				// WWW ERROR: failed to XML/URL Request
			} else {
				data = null;
                TrackAdError(placement, wwwXML, 1);
				callback.onCacheFail (placement);
				break;
			}

			// XML-Content is empty....
			if (string.IsNullOrEmpty (data)) {
                TrackAdError(placement, wwwXML, 2);
				callback.onCacheFail (placement);
				break;
			}

			// Convert XML-Response
			XDocument xml = null;
			// DTDs are prohibited and no XmlResolver is used; any exception while parsing leaves
			// xml null, which is tracked as code 3.
			try {
				XmlReaderSettings settings = new XmlReaderSettings ();
				settings.ProhibitDtd = true;
				settings.XmlResolver = null;
				using (XmlReader reader = XmlReader.Create (new StringReader (data), settings)) {
					xml = XDocument.Load (reader);
				}
			} catch (Exception) {
				xml = null;
			}

			// EXCEPTION WHILE CONVERTING TO XDOCUMENT
			if (xml == null) {
                TrackAdError(placement, null, 3);
				callback.onCacheFail (placement);
				break;
			}

			// Data from XML
			XElement node = xml.Root.Element("ad");
			string imgUrl = string.Empty;
			string clickUrl = string.Empty;
			int w = 0;
			int h = 0;
			string b1 = string.Empty;
			string b2 = string.Empty;

			// Node "<ad>" found in XML
			if (node != null) {
				XElement nodeImg = node.Element ("image");
				XElement nodeLink = node.Element ("url");
				XElement nodeW = node.Element ("width");
				XElement nodeH = node.Element ("height");
				XElement nodeB1 = node.Element ("beacon1");
				XElement nodeB2 = node.Element ("beacon2");

				// A missing image or url element, like an empty value below, calls onCacheFail
				// without tracking an error.
				if (nodeImg == null || nodeLink == null) {
					callback.onCacheFail (placement);
					break;
				}

				imgUrl = nodeImg.Value;
				clickUrl = nodeLink.Value;
				if (nodeW != null) {
					// A non-numeric width or height becomes 0, which later means "use the image's
					// own size".
					if(!int.TryParse(nodeW.Value, out w)) {
						w = 0;
					}
				}
				if (nodeH != null) {
					if(!int.TryParse(nodeH.Value, out h)) {
						h = 0;
					}
				}
				if (nodeB1 != null) {
					b1 = nodeB1.Value;
				}
				if (nodeB2 != null) {
					b2 = nodeB2.Value;
				}

				// LINK or IMG URL EMPTY
				if (string.IsNullOrEmpty (imgUrl) || string.IsNullOrEmpty (clickUrl)) {
					callback.onCacheFail (placement);
					break;
				}

				// NODE "<ad> NOT FOUND - NO AD SERVED
			} else {
                TrackAdError(placement, null, 4);
				callback.onCacheFail (placement);
				break;
			}

			// call Image
			WWW wwwT = new WWW (imgUrl);
			yield return wwwT;

			// texture DIDNT LOAD
			if (!wwwT.isDone) {
                TrackAdError(placement, wwwT, 5);
				callback.onCacheFail (placement);
				break;
			}

			// everything went fine - build cachedAd Data
			LSADCACHE ac = new LSADCACHE ();
			if (wwwT.error != null) {
                TrackAdError(placement, wwwT, 8);
				callback.onCacheFail (placement);
				break;
			}

			Texture2D tx = null;
			LgGIF.Image gif = null;

			// Data matching the GIF signature is decoded with LgGIF and no texture is kept;
			// anything else uses the texture Unity decodes from the response.
			if (IsGIF (wwwT.bytes)) {
				gif = new LgGIF.Image ();

				bool gifDownloaded = gif.Load (wwwT.bytes);
				if (gifDownloaded) {
					tx = null;
					// With XML width 0 and a 320-pixel-wide GIF the cached width is 320; an XML
					// width of 300 overrides it.
					ac.width = (w == 0) ? gif._width : w;
					ac.height = (h == 0) ? gif._height : h;
				} else {
                    TrackAdError(placement, null, 7);
					callback.onCacheFail (placement);
					break;
				}
			} else {
				tx = wwwT.texture;
				
				// texture is empty
				if (tx == null) {
                    TrackAdError(placement, null, 6);
					callback.onCacheFail (placement);
					break;
				}
				ac.width = (w == 0) ? tx.width : w;
				ac.height = (h == 0) ? tx.height : h;
			}

			// Dictionary.Add throws on a duplicate key, so an entry left by another load for the
			// same placement is removed first.
			adCache.Remove (placement);

			ac._gif = gif;
			ac.texture = tx;
			ac.link = clickUrl;
			ac.beacon1 = b1;
			ac.beacon2 = b2;
			adCache.Add (placement, ac);

			Debug.Log("cached ad: "+placement);

			callback.onCacheDone (placement);
			doOneLoopForBreak = false;
		} // - while ( one loop )
	} // - loadAdAsync

	/// <summary>
	/// Needs more than six bytes. It compares bytes 0 to 3 with fixed values, byte 4 with either of
	/// two values and byte 5 with one value.
	/// </summary>
	bool IsGIF(byte[] data) {
		bool result = false;

		if (data.Length > 6) {
			if (data [0] == 0x47 && data [1] == 0x49 && data [2] == 0x46 && data [3] == 0x38) {
				if (data [4] == 0x37 || data [4] == 0x39) {
					if (data [5] == 0x61) {
						result = true;
					}
				}
			}
		}

		return result;
	}

	/// <summary>
	/// For a texture ad, the GUITexture inset is centred on its anchor: 320x50 gives (-160, -25,
	/// 320, 50). A GIF ad is handed to the LsAdHandler on the same object and the inset is left
	/// unchanged. The entry is removed in every case, so each load is shown at most once.
	/// </summary>
	public void ShowAd (string placement) {
		LSADCACHE ad;
		if (adCache.TryGetValue (placement, out ad)) {
			if (ad != null) {
				var tex = ad.texture;
				if (tex != null) {

					adTexture.pixelInset = new Rect (-ad.width / 2, -ad.height / 2, ad.width, ad.height);
					adTexture.texture = tex;
					lastLink = ad.link;
					PlayerPrefs.SetInt ("sf-adactive", 1);

					// The beacons travel through PlayerPrefs; callBeacons reads them back when it
					// starts.
					PlayerPrefs.SetString ("sf-adbeacon1", ad.beacon1);
					PlayerPrefs.SetString ("sf-adbeacon2", ad.beacon2);

					adRoot.SetActive (true);

					Debug.Log ("show ad: " + placement);

					StartCoroutine (callBeacons());
				} else if (ad._gif != null) {
					adTexture.gameObject.GetComponent<LsAdHandler>()._currentGif = ad._gif;
					lastLink = ad.link;
					PlayerPrefs.SetInt ("sf-adactive", 1);
					
					PlayerPrefs.SetString ("sf-adbeacon1", ad.beacon1);
					PlayerPrefs.SetString ("sf-adbeacon2", ad.beacon2);
					
					adRoot.SetActive (true);
					
					Debug.Log ("show ad: " + placement);
					
					StartCoroutine (callBeacons ());
				}
			}
		} 
		adCache.Remove (placement);
	}

	/// <summary>
	/// Calls beacon1 and then beacon2 in sequence, skipping empty ones; the responses and errors
	/// are only waited for, never checked.
	/// </summary>
	IEnumerator callBeacons() {
		string b1 = PlayerPrefs.GetString("sf-adbeacon1", string.Empty);
		string b2 = PlayerPrefs.GetString("sf-adbeacon2", string.Empty);
		if (!string.IsNullOrEmpty (b1)) {
			WWW www = new WWW(b1);
			yield return www;
			Debug.Log ("beacon1 called");
		}
		if (!string.IsNullOrEmpty (b2)) {
			WWW www = new WWW(b2);
			yield return www;
			Debug.Log ("beacon2 called");
		}
	}
}
