/*
 * Runs a simple finite state machine for a MonoBehaviour. State subclasses override Enter, Update,
 * Exit and OnMessage, and StateMachine holds the current and previous state and routes calls to
 * them. ChangeState exits the old state, records it as PrevState and then enters the new one.
 * Update and HandleMessage forward to the current state and do nothing when none is set. States
 * can also check, choose and cross-fade clips listed in animationNames on the entity's Animation
 * component.
 */
using System;
using UnityEngine;
namespace SpriteRunner.Tools.StateMachine
{
    public abstract class State
    {
        protected bool debug;
        protected string[] animationNames = new string[0];
        public virtual void Enter(MonoBehaviour entity)
        {
        }
        public virtual void Update(MonoBehaviour entity)
        {
        }
        public virtual void Exit(MonoBehaviour entity)
        {
        }
        public virtual bool OnMessage(Message message)
        {
            // Returning false means the message was not handled; HandleMessage passes this result
            // back to its caller.
            return false;
        }
        protected bool IsStateAnimationPlaying(MonoBehaviour entity)
        {
            Animation animation = entity.animation;
            for (int i = 0; i < this.animationNames.Length; i++)
            {
                string animationName = this.animationNames[i];
                if (animation.IsPlaying(animationName))
                {
                    return true;
                }
            }
            return false;
        }
        protected string GetRandomStateAnimationName()
        {
            // Integer Random.Range excludes the upper bound, so the index stays within the array.
            // With an empty animationNames the index is 0 and the lookup below throws.
            int index = UnityEngine.Random.Range(0, this.animationNames.Length);
            return this.animationNames[index];
        }
        protected void PlayRandomStateAnimation(MonoBehaviour entity)
        {
            string randomStateAnimationName = this.GetRandomStateAnimationName();
            Animation animation = entity.animation;
            animation.CrossFade(randomStateAnimationName);
        }
        public override string ToString()
        {
            return this.GetType().Name;
        }
    }
    public struct Message
    {
        public GameObject sender;
        public GameObject receiver;
        public MessageType messageType;
        public Message(GameObject sender, GameObject receiver, MessageType messageType)
        {
            this.sender = sender;
            this.receiver = receiver;
            this.messageType = messageType;
        }
    }
    public class StateMachine
    {
        public MonoBehaviour entity;
        public State PrevState
        {
            get;
            set;
        }
        public State CurrentState
        {
            get;
            set;
        }
        public StateMachine(MonoBehaviour entity)
        {
            this.entity = entity;
        }
        public StateMachine(MonoBehaviour entity, State initialState)
        {
            this.entity = entity;
            // No state is current yet, so only Enter runs and PrevState stays null.
            this.ChangeState(initialState);
        }
        public void ChangeState(State newState)
        {
            if (this.CurrentState != null)
            {
                this.CurrentState.Exit(this.entity);
                this.PrevState = this.CurrentState;
            }
            this.CurrentState = newState;
            // Enter is called on newState without a null check, so passing null throws here after
            // the old state has already exited.
            this.CurrentState.Enter(this.entity);
        }
        public void Update()
        {
            if (this.CurrentState != null)
            {
                this.CurrentState.Update(this.entity);
            }
        }
        public bool HandleMessage(Message msg)
        {
            return this.CurrentState != null && this.CurrentState.OnMessage(msg);
        }
    }
}
