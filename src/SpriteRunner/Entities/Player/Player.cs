/*
 * Drives the runner character. Each frame it measures free space above and below with raycasts,
 * sets horizontal velocity to keep pace with the camera, reads the element switch, advances its
 * state machine, then checks for falling or lagging deaths. States call back into ChangeState,
 * SetAnimationState and the distance fields. Switching element takes two steps: SetElementalType
 * starts a Transform animation, and FinalizeTransform commits the new type, particles and
 * animation layer. Death goes through Die, which plays a sound and either destroys the player at
 * once or enters Dying, whose timeout calls OnDeathAnimationFinished; Destroy then raises onDeath
 * before removing the object.
 */
using UnityEngine;
using SpriteRunner.Managers;
using SpriteRunner.Tools;
using SpriteRunner.Tools.StateMachine;
using SpriteRunner.Entities.Player.States;

namespace SpriteRunner.Entities.Player
{
    public class Player : MonoBehaviour
    {
        public delegate void CollisionHandler( Collision collision);
        public delegate void DeathHandler( PlayerDeathCause playerDeathCause);

        private Camera mainCamera;
        [HideInInspector]
        public Animator animator;
        public CollisionHandler onCollision;
        public DeathHandler onDeath;
        public AudioClip soundJump;
        public AudioClip soundDieFire;
        public AudioClip soundDieIce;
        /// <summary>
        /// Upward speed that Jumping sets on entry; holding jump then adds 32 per second on top.
        /// </summary>
        public float jumpVelocity = 8.0f;
        public StateMachine stateMachine;
        /// <summary>
        /// FinalizeTransform assigns this committed element; SetElementalType only records a
        /// pending one. Hazards, pickups and the choice of transformation renderer compare against
        /// it.
        /// </summary>
        public ElementalType ElementalType;
        
        [HideInInspector]
        public float distanceUp; // calculated each frame, the closest platform above us
        [HideInInspector]
        public float distanceDown; // calculated each frame, the closest platform below us

        public ParticleSystem particleFire;
        public ParticleSystem particleIce;
        public SpriteRenderer transformationFire;
        public SpriteRenderer transformationIce;

        public float Speed { get; private set; }
        /// <summary>
        /// Set only inside Die and never cleared here. Die, UpdateInput and ChangeState use it to
        /// refuse later requests, apart from a change into Dying.
        /// </summary>
        public bool IsDead { get; private set; }
        public PlayerDeathCause DeathCause { get; private set; }

        /// <summary>
        /// Holds the element chosen by SetElementalType until FinalizeTransform applies it. Start
        /// seeds it with the inspector value, so the first FinalizeTransform keeps that element.
        /// </summary>
        private ElementalType pendingElementalType;

        private RaycastHit hitUp;
        private Vector3 posUp;

        private RaycastHit hitDown;
        private Vector3 posDown;

        /// <summary>
        /// Last name passed to SetAnimationState, replayed on the new layer when the element
        /// changes.
        /// </summary>
        private string animationStateName;
        /// <summary>
        /// Animator layer for the committed element: 0 for Fire, 1 for Ice.
        /// </summary>
        private int layerIndex;

        private void Awake()
        {
            animator = GetComponent<Animator>();
            mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        }

        private void Start()
        {
            // The machine starts in Falling, so the player lands into Running. FinalizeTransform
            // here applies particles and the layer for the starting element.
            Speed = Singleton<GameManager>.Instance.speed;
            stateMachine = new StateMachine(this, new Falling());
            pendingElementalType = ElementalType;
            FinalizeTransform();
        }

        private void Update()
        {
            // Distances and speed are updated before the state machine runs, so states act on this
            // frame's values.
            UpdateDistances();
            UpdateSpeed();
            UpdateInput();

            stateMachine.Update();
            if( !IsDead)
            {
                Vector3 position = transform.position;
                // Falling below y=-10 is a Fell death, and dropping more than 13 units behind the
                // camera on x is TooSlow. Both are unanimated deaths.
                if( position.y < -10.0f)
                {
                    Die(PlayerDeathCause.Fell);
                    return;
                }
                else if( position.x < mainCamera.transform.position.x - 13.0f)
                {
                    Die(PlayerDeathCause.TooSlow);
                    return;
                }
            }
        }

        private void UpdateSpeed()
        {
            GameManager gameManager = Singleton<GameManager>.Instance;

            // update our speed
            Vector3 pos = mainCamera.WorldToViewportPoint(transform.position);
            // The player catches up when left of 0.49 of the viewport, eases off when right of
            // 0.5, and runs at base speed in between. Example: speed 10 and factor 1.2 give 12
            // behind and about 8.33 ahead.
            if( pos.x < 0.49f)
            {
                Speed = gameManager.speed * gameManager.catchupSpeedFactor;
            }
            else if( pos.x > 0.5f)
            {
                Speed = gameManager.speed * (1.0f / gameManager.catchupSpeedFactor);
            }
            else
            {
                Speed = gameManager.speed;
            }

            // actually update our current velocity
            Vector3 vel = rigidbody.velocity;
            // Only x is overwritten, so gravity and jump velocity on y are kept.
            vel.x = Speed;
            rigidbody.velocity = vel;
        }

        private void UpdateDistances()
        {
            // Each ray starts 0.1 inside the collider, so a surface touching the head or feet is
            // not at the ray origin, where Raycast would miss it.
            posUp = GetHeadPosition();
            posUp.y -= 0.1f;

            posDown = GetFeetPosition();
            posDown.y += 0.1f;


            // Inverting the bit makes the rays test every layer except 8.
            int mask = (1 << 8); // Player
            mask = ~mask;

            bool hitpathDown = Physics.Raycast(posDown, -transform.up, out hitDown, Mathf.Infinity, mask);
            bool hitpathUp = Physics.Raycast(posUp, transform.up, out hitUp, Mathf.Infinity, mask);
            Vector3 defaultDistanceVector = new Vector3( Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);
            // Gaps are measured from the true head and feet, not the offset origins. With no hit
            // the distance is infinity.
            Vector3 distanceUpVector = hitpathUp ? hitUp.point - GetHeadPosition() : defaultDistanceVector;
            Vector3 distanceDownVector = hitpathDown ? hitDown.point - GetFeetPosition() : defaultDistanceVector;
            
            float up = Mathf.Abs(distanceUpVector.y);
            float down = Mathf.Abs(distanceDownVector.y);

            // Gaps under 0.01 snap to exactly 0, which the states read as contact. Falling and
            // Jumping land on 0, and Sliding uses it to choose Running over Falling.
            distanceUp = up < 0.01f ? 0.0f : up;
            distanceDown = down < 0.01f ? 0.0f : down;
        }

        private void UpdateInput()
        {
            if(IsDead) return;

            InputManager input = Singleton<InputManager>.Instance;

            // The switch toggles Fire to Ice and anything else to Fire. SetElementalType drops the
            // request while a Transform animation is playing.
            if(input.GetInitiateElementalSwitch())
            {
                if (ElementalType == ElementalType.Fire)
                    SetElementalType(ElementalType.Ice);
                else
                    SetElementalType(ElementalType.Fire);
            }
        }

        /// <summary>
        /// Every Die overload funnels into the three-argument form; this one reuses the stored
        /// DeathCause.
        /// </summary>
        public void Die()
        {
            Die(DeathCause);
        }

        public void Die( PlayerDeathCause deathType)
        {
            Die(deathType, false);
        }

        public void Die( PlayerDeathCause deathType, bool animateDeath )
        {
            // This guard makes repeat calls harmless, such as a hazard trigger firing every
            // physics step.
            if(IsDead) return;

            IsDead = true;
            DeathCause = deathType;

            GameObject main = GameObject.FindGameObjectWithTag("MainCamera");
            // The sound follows the element held at death. It plays on the camera's source, which
            // is not destroyed with the player.
            if( ElementalType == ElementalType.Fire )
                main.audio.PlayOneShot( soundDieFire );
            else
                main.audio.PlayOneShot( soundDieIce );

            // An animated death enters Dying, whose timeout later calls OnDeathAnimationFinished.
            // Otherwise, or when the player is already Dying, the object is destroyed now.
            if(animateDeath && !(stateMachine.CurrentState is Dying))
            {
                stateMachine.ChangeState(new Dying());
            }
            else
                Destroy(deathType);
        }

        /// <summary>
        /// The Dying state calls this after its timeout to finish an animated death.
        /// </summary>
        public void OnDeathAnimationFinished()
        {
            Destroy(DeathCause);
        }

        /// <summary>
        /// onDeath is raised with the cause before the GameObject is destroyed.
        /// </summary>
        public void Destroy( PlayerDeathCause deathType)
        {
            if(onDeath != null)
                onDeath(deathType);
            Destroy(gameObject);
        }

        // get the bottom of the collider, i.e., our feet
        public Vector3 GetFeetPosition()
        {
            Vector3 extents = collider.bounds.extents;
            Vector3 bottom = collider.bounds.center - new Vector3(0.0f, extents.y);
            return bottom;
        }

        /// <summary>
        /// Returns the top centre of the collider bounds, the counterpart of GetFeetPosition.
        /// </summary>
        public Vector3 GetHeadPosition()
        {
            Vector3 extents = collider.bounds.extents;
            Vector3 top = collider.bounds.center + new Vector3(0.0f, extents.y);
            return top;
        }

        public void ChangeState( State state)
        {
            // A dead player accepts only a change into Dying, so input-driven states cannot
            // restart movement.
            if(!(state is Dying) && IsDead)
                return;

            stateMachine.ChangeState(state);
        }

        public void SetElementalType( ElementalType type)
        {
            // A request made during a transformation is dropped, not queued.
            if(IsTransforming()) return;

            // The animation plays on the renderer of the element being left, because ElementalType
            // has not changed yet.
            SpriteRenderer renderer = GetTransformationRenderer();
            Animator animator = renderer.GetComponent<Animator>();
            animator.Play("Transform");

            pendingElementalType = type;
        }

        /// <summary>
        /// Commits pendingElementalType. Fire selects fire particles and layer 0, and any other
        /// value selects Ice and layer 1. Start also calls this.
        /// </summary>
        public void FinalizeTransform()
        {
            // this is called at the last frame of the animation
            if(pendingElementalType == ElementalType.Fire)
            {
                particleFire.Play();
                particleIce.Stop();
                ElementalType = ElementalType.Fire;
                layerIndex = 0;
            }
            else
            {
                particleIce.Play();
                particleFire.Stop();
                ElementalType = ElementalType.Ice;
                layerIndex = 1;
            }

            SetAnimationLayer(ElementalType == ElementalType.Ice ? 1 : 0);
        }

        /// <summary>
        /// The parameter doubles as layer 1's weight: 1 shows the Ice layer fully and 0 leaves
        /// layer 0 showing. The stored animation state is then replayed on that layer.
        /// </summary>
        public void SetAnimationLayer(int layerIndex)
        {
            animator.SetLayerWeight(1, layerIndex);
            animator.Play(animationStateName, layerIndex);
        }

        /// <summary>
        /// The name is stored so a later layer change can replay it.
        /// </summary>
        public void SetAnimationState(string stateName)
        {
            animationStateName = stateName;
            animator.Play(animationStateName, layerIndex);
        }

        public bool IsTransforming()
        {
            SpriteRenderer renderer = GetTransformationRenderer();
            Animator animator = renderer.GetComponent<Animator>();
            // Reads layer 0 of the current transformation sprite's animator; this is what blocks
            // overlapping switches.
            return animator.GetCurrentAnimatorStateInfo(0).IsName("Transform");
        }

        private SpriteRenderer GetTransformationRenderer()
        {
            return ElementalType == ElementalType.Fire ? transformationFire : transformationIce;
        }

        /// <summary>
        /// Forwards every collision to the onCollision subscriber, if any.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            if(onCollision != null)
                onCollision(collision);
        }

        private void OnTriggerEnter(Collider collider)
        {
        }

        private void OnDrawGizmos()
        {
            // A zero hit distance is treated as no ray to draw.
            if(hitUp.distance != 0.0f)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawLine(posUp, hitUp.point);
            }

            if( hitDown.distance != 0.0f)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawLine(posDown, hitDown.point);
            }
        }

        private void OnGUI()
        {
        }
    }
}
