using UnityEngine;

/// <summary>
/// Sits on the ad's GUITexture object. Plays the frames of a GIF ad and, on a tap on the ad, opens
/// its link and closes the ad.
/// </summary>
public class LsAdHandler : MonoBehaviour {

	public LgGIF.Image _currentGif;

	private LgGIF.Image playingGif;
	private int frame;
	private float frameTime;

	void Update () {
		if (_currentGif != null) {
			PlayGif ();
		}

		for (int i = 0; i < Input.touchCount; i++) {
			Touch touch = Input.GetTouch (i);
			if (touch.phase == TouchPhase.Began && guiTexture.HitTest (touch.position)) {
				Application.OpenURL (SfTeldanexAdsConfig.lastLink);
				SfTeldanexAdsConfig._config.adRoot.SetActive (false);
				PlayerPrefs.SetInt ("sf-adactive", 0);
				_currentGif = null;
				playingGif = null;
				break;
			}
		}
	}

	/// <summary>
	/// A newly set GIF starts at its first frame, centred at its own size; each frame stays for its
	/// delay, and the last one is followed by the first.
	/// </summary>
	void PlayGif () {
		if (_currentGif != playingGif) {
			playingGif = _currentGif;
			frame = 0;
			frameTime = 0;
			guiTexture.pixelInset = new Rect (-_currentGif._width / 2, -_currentGif._height / 2, _currentGif._width, _currentGif._height);
			guiTexture.texture = _currentGif._frames [frame];
		} else {
			frameTime += Time.deltaTime;
			if (frameTime >= _currentGif._delays [frame]) {
				frameTime = 0;
				frame = (frame + 1) % _currentGif._frames.Count;
				guiTexture.texture = _currentGif._frames [frame];
			}
		}
	}
}
