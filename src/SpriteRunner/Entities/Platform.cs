/*
 * A level piece that destroys itself once it is 36 units behind the main camera on x. It reports
 * each destruction through the onDestroy callback. The pickups, hazards, size and canSpawnPickup
 * fields have no behavior of their own here.
 */
using UnityEngine;
using System.Collections.Generic;


namespace SpriteRunner.Entities
{
    public class Platform : MonoBehaviour
    {
        public delegate void DestroyHandler(Platform platform);

        private Camera mainCamera;
        public bool canSpawnPickup = true;
        public List<GameObject> pickups;
        public List<GameObject> hazards;
        public Vector2 size;
        public DestroyHandler onDestroy;

        private void Awake()
        {
            // An object tagged MainCamera with a Camera must exist when the platform wakes; the
            // lookup happens once.
            mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        }

        private void Start()
        {
        }

        private void Update()
        {
            // Example: with the camera at x=50, a platform whose origin is below x=14 is removed.
            if (transform.position.x < mainCamera.transform.position.x - 36)
                Destroy(gameObject);
        }

        /// <summary>
        /// Unity calls this for every destruction, including scene unload, not only the culling in
        /// Update.
        /// </summary>
        private void OnDestroy()
        {
            if (onDestroy != null)
                onDestroy(this);
        }
    }
}
