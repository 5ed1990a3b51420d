/*
 * Default player state that does nothing on enter or exit. Each update it drops into Falling once
 * the gap below exceeds 0.1. Running calls it after its own input checks.
 */
using UnityEngine;
using SpriteRunner.Tools;
using SpriteRunner.Tools.StateMachine;

namespace SpriteRunner.Entities.Player.States
{
    public class Base : State
    {
        public override void Enter(MonoBehaviour entity)
        {

        }

        public override void Update(MonoBehaviour entity)
        {
            Player player = (Player)entity;
            if(player.distanceDown > 0.1f)
                player.ChangeState(new Falling());
        }

        public override void Exit(MonoBehaviour entity)
        {

        }
    }
}
