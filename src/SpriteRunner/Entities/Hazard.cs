/*
 * Kills a player who stays inside this hazard's trigger while holding a different elemental type
 * than the hazard. The death cause comes from the player's own type, and the death is animated.
 */
using UnityEngine;
using SpriteRunner.Entities.Player;
namespace SpriteRunner.Entities
{
    [RequireComponent(typeof(BoxCollider), typeof(Rigidbody), typeof(Animator), typeof(SpriteRenderer))]
    public class Hazard : MonoBehaviour
    {
        public ElementalType elementalType;
        private void OnTriggerStay( Collider collider)
        {
            if (collider.tag != "Player") return;

            Player.Player player = collider.GetComponent<Player.Player>();
            // A matching type is harmless. A Fire player is Extinguished and an Ice player Melted;
            // Die ignores later calls once dead, so firing every physics step is harmless.
            if (player.ElementalType != elementalType)
            {
                if (player.ElementalType == ElementalType.Fire)
                    player.Die(PlayerDeathCause.Extinguished, true);
                else if (player.ElementalType == ElementalType.Ice)
                    player.Die(PlayerDeathCause.Melted, true);
            }
        }
    }
}
