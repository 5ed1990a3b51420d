/*
 * A collectible that raises the score multiplier when a player of the same elemental type touches
 * it, and resets the multiplier to 1 if the player gets past it untouched. Update watches the
 * player's x position each frame. The trigger handler plays the pickup's clip on the player's
 * audio source and then destroys the pickup. The two flags keep each outcome from happening more
 * than once.
 */
using UnityEngine;
using SpriteRunner.Managers;
using SpriteRunner.Tools;
using SpriteRunner.Entities.Player;

namespace SpriteRunner.Entities
{
    [RequireComponent(typeof(SpriteRenderer), typeof(SphereCollider),
                      typeof(Rigidbody),      typeof(AudioSource),
                      typeof(Animator))]
    public class Pickup : MonoBehaviour
    {
        /// <summary>
        /// Set on the first matching touch; it stops both further increments and the miss check.
        /// </summary>
        private bool playerContact = false;
        /// <summary>
        /// Set when the miss is counted, so the reset does not repeat every frame while the player
        /// stays ahead.
        /// </summary>
        private bool playerMissed = false;
        public ElementalType elementalType; 

        private void Awake()
        {
        }

        private void Update()
        {
            Player.Player player = Singleton<GameManager>.Instance.Player;
            if (player == null || playerContact) return;
            // Example: a pickup at x=10 counts as missed once the player passes x=11.
            if( player.transform.position.x > transform.position.x + 1.0f && !playerMissed)
            {
                ScoreManager score = Singleton<ScoreManager>.Instance;
                score.Multiplier = 1;
                playerMissed = true;
            }
        }

        private void OnTriggerStay( Collider collider)
        {
            Player.Player player = Singleton<GameManager>.Instance.Player;
            // A player of the wrong element passes through without using up the pickup.
            if ( collider.tag != "Player" || player == null || player.ElementalType != elementalType || playerContact ) return;
            playerContact = true;

            ScoreManager score = Singleton<ScoreManager>.Instance;
            if (score != null)
                score.Multiplier++;

            // The pickup's own AudioSource goes away with Destroy on the next line, so the clip
            // plays on the player's source.
            player.audio.PlayOneShot(audio.clip);
            Die();
        }

        private void Die()
        {
            Destroy(gameObject);
        }
    }
}
