/*
 * Slide state: on entry it halves the player's box collider height and shifts its centre down. On
 * exit it doubles the height back and puts the centre at 0. Each update it holds the slide until
 * slide input is released and there is more than 2 units of headroom. It then returns to Falling
 * if airborne or Running if grounded.
 */
using UnityEngine;
using SpriteRunner.Managers;
using SpriteRunner.Tools;
using SpriteRunner.Tools.StateMachine;

namespace SpriteRunner.Entities.Player.States
{
    public class Sliding : Base
    {
        public override void Enter(MonoBehaviour entity)
        {
            Player player = (Player)entity;
            BoxCollider collider = player.GetComponent<BoxCollider>();
            // Example: a 2-unit box centred at 0 becomes 1 unit tall centred at -0.5, so its
            // bottom stays at -1.
            float height = collider.size.y / 2;
            SetBoxProperties(player, -height/2, height );

            player.SetAnimationState("SlidingEnter");
        }

        public override void Update(MonoBehaviour entity)
        {
            Player player = (Player)entity;
            InputManager input = Singleton<InputManager>.Instance;

            // Releasing the input is not enough under a low ceiling; the slide continues until
            // distanceUp exceeds 2.
            if( !input.GetMaintainSlide() && player.distanceUp > 2.0f)
            {
                if(player.distanceDown > 0.0f)
                    player.ChangeState(new Falling());
                else
                    player.ChangeState( new Running() );
            }
        }

        public override void Exit(MonoBehaviour entity)
        {
            Player player = (Player)entity;
            BoxCollider collider = player.GetComponent<BoxCollider>();
            // Doubling undoes the halving in Enter, so every Enter must be matched by exactly one
            // Exit.
            float height = collider.size.y * 2;
            SetBoxProperties(player, 0, height );
        }

        /// <summary>
        /// Only the y components of centre and size change; x and z are kept.
        /// </summary>
        private void SetBoxProperties( Player player, float boxCenter, float boxHeight)
        {
            BoxCollider currentBoxCollider = player.GetComponent<BoxCollider>();
            Vector3 center = currentBoxCollider.center;
            center.y = boxCenter;
            currentBoxCollider.center = center;

            Vector3 size = currentBoxCollider.size;
            size.y = boxHeight;
            currentBoxCollider.size = size;
        }
    }
}
