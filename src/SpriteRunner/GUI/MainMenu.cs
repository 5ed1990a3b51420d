/*
 * Runs the main menu. Awake wires four buttons, shows the stored high score and applies the saved
 * sound setting. It also finds the ad components and the "HighScore" object by name when they were
 * not set in the Inspector. Start shows the main-menu ad. The start button sends Authenticate to
 * the HighScore object and loads the game scene a second later, while the tutorial button loads at
 * once. Sound is a PlayerPrefs flag that switches the toggle button's On and Off children and the
 * global listener volume.
 */
using SpriteRunner.GUI.Components;
using SpriteRunner.Tools;
using UnityEngine;

namespace SpriteRunner.GUI
{
    public class MainMenu : Singleton<MainMenu>
    {
        public TextMesh textHighscore;

        public Button buttonStart;
        public Button buttonTutorial;
        public Button buttonMoreGames;
        public Button buttonToggleSound;
        public SfAd _mainMenuSFAD;
        public GameObject _highScoreButton;
        public SfAd _moreGamesSFAD;

        /// <summary>
        /// Stored as an int. A missing key reads as 1, so sound is on by default.
        /// </summary>
        private bool soundEnabled
        {
            get
            {
                return PlayerPrefs.GetInt("SoundEnabled", 1) == 1;
            }
            set
            {
                PlayerPrefs.SetInt("SoundEnabled", value ? 1 : 0);
            }
        }

        private void Awake()
        {
            buttonStart.onClicked += StartClicked;
            buttonTutorial.onClicked += TutorialClicked;
            buttonToggleSound.onClicked += SoundToggleClicked;
            buttonMoreGames.onClicked += MoreGamesClicked;

            // With no score saved, GetInt returns 0.
            textHighscore.text = PlayerPrefs.GetInt("highscore").ToString();
            SetSoundEnabled(soundEnabled);

            if (_mainMenuSFAD == null)
            {
                _mainMenuSFAD = GameObject.Find("SfAd MainMenu").GetComponent<SfAd>();
            }
            if (_moreGamesSFAD == null)
            {
                _moreGamesSFAD = GameObject.Find("SfAd MoreGames").GetComponent<SfAd>();
            }

            if (_highScoreButton == null)                              
            {
                _highScoreButton = GameObject.Find("HighScore");
            }
        }

        private void Start()
        {
            if (_mainMenuSFAD != null)
            {
                _mainMenuSFAD.ShowAd();
            }
        }
  
        private void MoreGamesClicked(GuiComponent sender)
        {
            if (_moreGamesSFAD != null)
            {
                _moreGamesSFAD.ShowAd();
            }
        }

        private void StartClicked(GuiComponent sender)
        {
            // DontRequireReceiver means no error is raised if nothing on the object handles
            // Authenticate.
            _highScoreButton.SendMessage("Authenticate", SendMessageOptions.DontRequireReceiver);
            // Invoke calls LoadGame by its string name after 1 s, so renaming the method without
            // updating this string stops the load.
            Invoke("LoadGame", 1f);

        }

        private void LoadGame()
        {
            Application.LoadLevel("game");
        }

        private void TutorialClicked(GuiComponent sender)
        {
            Application.LoadLevel("tutorial");
        }

        private void ScoresClicked(GuiComponent sender)
        {
            Debug.Log("Leaderbord clicked. Activate menu here.");
            _highScoreButton.SendMessage("ShowLeaderboard", SendMessageOptions.DontRequireReceiver);
        }

        private void SoundToggleClicked(GuiComponent sender)
        {
            SetSoundEnabled(!soundEnabled);
        }

        /// <summary>
        /// The pref is written first and then read back, so the children and the volume always
        /// match what is stored. Volume 0 mutes all audio through AudioListener.
        /// </summary>
        private void SetSoundEnabled(bool enabled)
        {
            soundEnabled = enabled;

            // Expects child objects named exactly "On" and "Off" under the toggle button.
            Transform soundOn = buttonToggleSound.transform.FindChild("On");
            Transform soundOff = buttonToggleSound.transform.FindChild("Off");

            soundOn.gameObject.SetActive(soundEnabled);
            soundOff.gameObject.SetActive(!soundEnabled);

            AudioListener.volume = soundEnabled ? 1 : 0;
        }
    }
}
