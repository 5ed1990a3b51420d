/*
 * Runs the game-over screen. Awake wires the menu and retry buttons to scene loads, saves and
 * disables the score manager, and shows the stored high score. GameManager later calls
 * SetDeathType to fill the death text, then ShowAd, which sends the stored high score to the
 * "HighScore" object and shows the game-over ad. Both scene objects are looked up by name only
 * when they were not assigned in the Inspector.
 */
using System;
using UnityEngine;
using SpriteRunner.Tools;
using SpriteRunner.Managers;
using SpriteRunner.GUI.Components;
using SpriteRunner.Entities.Player;

namespace SpriteRunner.GUI
{
	public class GameOverMenu : Singleton<GameOverMenu>
	{
		#region Public variables
		public TextMesh textHighscore;
		public TextMesh textDeathReason;

		public Button buttonMenu;
		public Button buttonRetry;

        public SfAd _gameOverSFAD;
        #endregion

        public GameObject _highScoreButton;
        private int _totalScore;

		private void Awake()
		{
			buttonMenu.onClicked += MenuClicked;
			buttonRetry.onClicked += RetryClicked;

			ScoreManager scoreManager = Singleton<ScoreManager>.Instance;
			// Save runs before PlayerPrefs is read below, so whatever it stores is already there
			// when the text is filled.
			scoreManager.Save();
			scoreManager.Disable();
			
			textHighscore.text = PlayerPrefs.GetInt("highscore", 0).ToString();

            if (_highScoreButton == null)
            {
                _highScoreButton = GameObject.Find("HighScore");
            }

            if (_gameOverSFAD == null)    //Get gameover SFAD script
            {
                _gameOverSFAD = GameObject.Find("SfAd GameOver").GetComponent<SfAd>();
            }
        }

        public void ShowAd()
        {
            _totalScore = PlayerPrefs.GetInt("highscore");
           // DontRequireReceiver means no error is raised if nothing on the object handles
           // SubmitScore. Casting to long makes the argument match a SubmitScore(long) receiver.
           _highScoreButton.SendMessage("SubmitScore", (long)_totalScore, SendMessageOptions.DontRequireReceiver);
           Debug.Log("--- NORBELIX SUBMIT SCORE: " + _totalScore);

            if (_gameOverSFAD != null)
            {
                _gameOverSFAD.ShowAd();
            }
        }

		private void MenuClicked(GuiComponent sender)
		{
			Application.LoadLevel("menu");
		}

		private void RetryClicked(GuiComponent sender)
		{
            Application.LoadLevel("game");
		}

		/// <summary>
		/// Each known cause sets its own line. Any other value leaves the previous text in place.
		/// </summary>
		public void SetDeathType(PlayerDeathCause deathType)
		{
			if(deathType.Equals(PlayerDeathCause.Extinguished))
			{
				textDeathReason.text = "You were extinguished!";
			}
			else if(deathType.Equals(PlayerDeathCause.Fell))
			{
				textDeathReason.text = "You fell to your death!";
			}
			else if(deathType.Equals(PlayerDeathCause.Melted))
			{
				textDeathReason.text = "You melted!";
			}
			else if(deathType.Equals(PlayerDeathCause.TooSlow))
			{
				textDeathReason.text = "You were too slow!";
			}
		}
	}
}
