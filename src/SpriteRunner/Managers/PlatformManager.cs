using SpriteRunner.Entities;
using SpriteRunner.Tools;
using System.Collections.Generic;
using UnityEngine;

namespace SpriteRunner.Managers
{
    /// <summary>
    /// Keeps platforms end to end ahead of the camera, drawn at random from platformPrefabs
    /// through a short queue. The first one is centred under the player's spawn point, x 0.
    /// </summary>
    public class PlatformManager : Singleton<PlatformManager>
    {
        private const int queueLength = 3;

        public List<Platform> platformPrefabs;
        /// <summary>
        /// How far ahead of the camera the last platform's right end must reach.
        /// </summary>
        public float distanceAhead = 40.0f;

        private Queue<PlatformQueueEntry> queue = new Queue<PlatformQueueEntry>();
        private Transform mainCamera;
        // Right end of the last platform placed.
        private float endX;

        private void Start()
        {
            mainCamera = GameObject.FindGameObjectWithTag("MainCamera").transform;

            FillQueue();
            endX = -queue.Peek().platformPrefab.size.x / 2;
            SpawnPlatforms();
        }

        private void Update()
        {
            SpawnPlatforms();
        }

        private void FillQueue()
        {
            while (queue.Count < queueLength)
            {
                Platform prefab = platformPrefabs[Random.Range(0, platformPrefabs.Count)];

                PlatformQueueEntry entry = new PlatformQueueEntry();
                entry.platformPrefab = prefab;
                entry.platformKey = prefab.name;
                queue.Enqueue(entry);
            }
        }

        private void SpawnPlatforms()
        {
            while (endX < mainCamera.position.x + distanceAhead)
            {
                SpawnPlatform();
            }
        }

        private void SpawnPlatform()
        {
            FillQueue();
            Platform prefab = queue.Dequeue().platformPrefab;

            // Each platform keeps its prefab's own y and z.
            Vector3 position = prefab.transform.position;
            position.x = endX + prefab.size.x / 2;
            endX = position.x + prefab.size.x / 2;

            Platform platform = (Platform)Instantiate(prefab, position, Quaternion.identity);
            platform.onDestroy += OnPlatformDestroyed;

            KeepOneActive(platform.pickups, platform.canSpawnPickup);
            KeepOneActive(platform.hazards, true);
        }

        /// <summary>
        /// Leaves one random object of the list active where keepOne is set, and deactivates the
        /// rest.
        /// </summary>
        private void KeepOneActive(List<GameObject> objects, bool keepOne)
        {
            int kept = keepOne ? Random.Range(0, objects.Count) : -1;
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].SetActive(i == kept);
            }
        }

        private void OnPlatformDestroyed(Platform platform)
        {
            // Platforms also report while the level unloads, when the camera may already be gone.
            if (mainCamera != null)
                SpawnPlatforms();
        }
    }
}
