/*
 * Passes Unity's collision and trigger messages for this object on to public delegate fields, so
 * other scripts can react without being attached to it. Each handler first checks its delegate for
 * null and does nothing when no listener is assigned. The first argument is always this object's
 * own collider, so one listener method can watch several objects and still tell which one was hit.
 * Listeners subscribe by assigning or combining delegates into the fields; the RequireComponent
 * attributes make sure a Rigidbody and a Collider are present.
 */
using UnityEngine;
namespace SpriteRunner.Tools
{
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(Collider))]
    public class ColliderCallback : MonoBehaviour
    {
        public delegate void OnCollisionEnterHandler(Collider source, Collision collision);
        public delegate void OnCollisionStayHandler(Collider source, Collision collision);
        public delegate void OnCollisionExitHandler(Collider source, Collision collision);
        public delegate void OnTriggerEnterHandler(Collider source, Collider collider);
        public delegate void OnTriggerStayHandler(Collider source, Collider collider);
        public delegate void OnTriggerExitHandler(Collider source, Collider collider);
        public OnCollisionEnterHandler onCollisionEnter;
        public OnCollisionStayHandler onCollisionStay;
        public OnCollisionExitHandler onCollisionExit;
        public OnTriggerEnterHandler onTriggerEnter;
        public OnTriggerStayHandler onTriggerStay;
        public OnTriggerExitHandler onTriggerExit;
        private void OnCollisionEnter(Collision collision)
        {
            if (this.onCollisionEnter != null)
            {
                // this.collider is the Collider on this GameObject, not the other party, which
                // arrives inside the Collision.
                this.onCollisionEnter(this.collider, collision);
            }
        }
        private void OnCollisionStay(Collision collision)
        {
            if (this.onCollisionStay != null)
            {
                this.onCollisionStay(this.collider, collision);
            }
        }
        private void OnCollisionExit(Collision collision)
        {
            if (this.onCollisionExit != null)
            {
                this.onCollisionExit(this.collider, collision);
            }
        }
        private void OnTriggerEnter(Collider collider)
        {
            if (this.onTriggerEnter != null)
            {
                // The parameter is the other collider that entered; this.collider is still this
                // object's own, passed first like in the collision callbacks.
                this.onTriggerEnter(this.collider, collider);
            }
        }
        private void OnTriggerStay(Collider collider)
        {
            if (this.onTriggerStay != null)
            {
                this.onTriggerStay(this.collider, collider);
            }
        }
        private void OnTriggerExit(Collider collider)
        {
            if (this.onTriggerExit != null)
            {
                this.onTriggerExit(this.collider, collider);
            }
        }
    }
}
