/*
 * Death state: shows the Dying animation and starts a coroutine on the player that waits two
 * seconds, then finishes the death through OnDeathAnimationFinished. The inherited Update may
 * request Falling, which Player.ChangeState refuses once dead.
 */
using UnityEngine;
using System.Collections;
using SpriteRunner.Tools;
using SpriteRunner.Tools.StateMachine;

namespace SpriteRunner.Entities.Player.States
{
    public class Dying : Base
    {
        const float deathTimeout = 2.0f;

        public override void Enter(MonoBehaviour entity)
        {
            Player player = (Player)entity;
            player.SetAnimationState("Dying");
            player.StartCoroutine(EnforceDeath(player));
        }

        private IEnumerator EnforceDeath(Player player)
        {
            yield return new WaitForSeconds(deathTimeout);
            // Unity's null test also covers a player destroyed during the wait.
            if(player != null)
                player.OnDeathAnimationFinished();
        }
    }
}
