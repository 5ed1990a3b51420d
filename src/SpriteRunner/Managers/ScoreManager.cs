using SpriteRunner.Entities.Player;
using SpriteRunner.GUI;
using SpriteRunner.Tools;
using UnityEngine;

namespace SpriteRunner.Managers
{
    /// <summary>
    /// Counts the distance the player runs, times Multiplier, and shows it in the Hud. Sits
    /// inactive until GameManager starts the run; GameOverMenu saves it and disables it.
    /// </summary>
    public class ScoreManager : Singleton<ScoreManager>
    {
        public int Multiplier { get; set; }

        private float score;
        // The player spawns at the origin, so the distance is counted from x 0.
        private float lastPlayerX;

        private void Awake()
        {
            Multiplier = 1;
        }

        private void Update()
        {
            Player player = Singleton<GameManager>.Instance.Player;
            // No player before the spawn, and no more score once it dies (a dying body still runs).
            if (player == null || player.IsDead) return;

            float playerX = player.transform.position.x;
            score += (playerX - lastPlayerX) * Multiplier;
            lastPlayerX = playerX;

            Singleton<Hud>.Instance.textScore.text = ((int)score).ToString();
        }

        /// <summary>
        /// Writes the score to "highscore" only when it beats the stored one.
        /// </summary>
        public void Save()
        {
            int total = (int)score;
            if (total > PlayerPrefs.GetInt("highscore", 0))
            {
                PlayerPrefs.SetInt("highscore", total);
                PlayerPrefs.Save();
            }
        }

        public void Disable()
        {
            enabled = false;
        }
    }
}
