/*
 * Forwards SwitchElementalType to FinalizeTransform on the GameManager's current player and does
 * nothing when there is no player. A component on another object can use it to commit the element
 * switch.
 */
using UnityEngine;
using SpriteRunner.Tools;
using SpriteRunner.Managers;

namespace SpriteRunner.Entities.Player
{
    public class TransformEventHandler : MonoBehaviour {

        public void SwitchElementalType()
        {
            Player player = Singleton<GameManager>.Instance.Player;
            if( player != null )
                player.FinalizeTransform();
        }
    }
}
