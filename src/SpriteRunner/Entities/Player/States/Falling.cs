/*
 * Airborne state that plays the Falling animation. Each update it either starts a slide on input
 * or lands into Running once distanceDown is approximately zero.
 */
using UnityEngine;
using SpriteRunner.Managers;
using SpriteRunner.Tools;
using SpriteRunner.Tools.StateMachine;

namespace SpriteRunner.Entities.Player.States
{
    public class Falling : Base
    {
        public override void Enter(MonoBehaviour entity)
        {
            Player player = (Player)entity;
            player.SetAnimationState("Falling");
        }

        public override void Update(MonoBehaviour entity)
        {
            Player player = (Player)entity;
            InputManager input = Singleton<InputManager>.Instance;

            // Slide input is checked before landing, so a slide can begin in mid-air.
            if(input.GetInitiateSlide())
            {
                player.ChangeState(new Sliding());
                return;
            }

            // This comparison works because UpdateDistances snaps gaps under 0.01 to exactly zero.
            if(Mathf.Approximately(player.distanceDown, 0.0f))
            {
                player.ChangeState(new Running());
                return;
            }
        }

        public override void Exit(MonoBehaviour entity)
        {

        }
    }
}
