/*
 * Grounded state that plays Running. Each update it checks slide input, then jump input. Only if
 * neither fired does it let Base switch to Falling when ground is more than 0.1 below.
 */
using UnityEngine;
using SpriteRunner.Managers;
using SpriteRunner.Tools;
using SpriteRunner.Tools.StateMachine;

namespace SpriteRunner.Entities.Player.States
{
    public class Running : Base
    {
        public override void Enter(MonoBehaviour entity)
        {
            Player player = (Player)entity;
            player.SetAnimationState("Running");
        }

        public override void Update(MonoBehaviour entity)
        {
            Player player = (Player)entity;
            InputManager input = Singleton<InputManager>.Instance;

            // get our input
            if(input.GetInitiateSlide())
            {
                player.ChangeState(new Sliding());
                return;
            }

            if( input.GetInitiateJump())
            {
                player.ChangeState(new Jumping());
                return;
            }

            // The early returns above keep Base from replacing a state change already made this
            // frame.
            base.Update(entity);
        }
        
        public override void Exit(MonoBehaviour entity)
        {

        }
    }
}
