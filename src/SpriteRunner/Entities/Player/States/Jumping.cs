/*
 * Jump state: on entry it plays the jump sound and animation and sets upward velocity to
 * jumpVelocity. While jump is held, each update adds 32 units per second of upward speed. It
 * leaves for Sliding on slide input, Running on touching ground, or Falling once vertical velocity
 * turns negative.
 */
using UnityEngine;
using SpriteRunner.Managers;
using SpriteRunner.Tools;
using SpriteRunner.Tools.StateMachine;

namespace SpriteRunner.Entities.Player.States
{
    public class Jumping : Base
    {
        private float currentTime = 0.0f;
        /// <summary>
        /// True on any frame where velocity was set, so the ground check does not end the jump
        /// while the feet still touch the platform left behind.
        /// </summary>
        private bool firstJumpFrame;

        private void SetVelocity( Player player, float vel)
        {
            Vector3 v =  player.rigidbody.velocity;
            v.y = vel;
            player.rigidbody.velocity = v;
            // Holding jump calls this every frame, which keeps the ground check off for as long as
            // jump is held.
            firstJumpFrame = true;
        }

        public override void Enter(MonoBehaviour entity)
        {
            Player player = (Player)entity;
            player.SetAnimationState("Jumping");
            player.audio.PlayOneShot( player.soundJump );
            
            SetVelocity( player, player.jumpVelocity );
        }

        public override void Update(MonoBehaviour entity)
        {
            Player player = (Player)entity;
            InputManager input = Singleton<InputManager>.Instance;

            currentTime += Time.deltaTime;
            bool isJumping = input.GetMaintainJump();
            // Example: at 60 frames per second about 0.53 is added to vertical velocity each
            // frame.
            if(isJumping)
                SetVelocity( player, player.rigidbody.velocity.y + 32.0f * Time.deltaTime );

            if(input.GetInitiateSlide())
            {
                player.ChangeState(new Sliding());
                return;
            }

            // Check ground, unless this is the first jump frame
            if ( player.distanceDown == 0.0f && !firstJumpFrame )
            {
                player.ChangeState(new Running());
                return;
            }

            // Falling takes over once upward motion ends.
            if(player.rigidbody.velocity.y < 0.0f)
            {
                player.ChangeState(new Falling());
                return;
            }

            firstJumpFrame = false;
        }

        public override void Exit(MonoBehaviour entity)
        {

        }
    }
}
