/*
 * Pairs a platform prefab with the string key it is queued under.
 */
using SpriteRunner.Entities;
using UnityEngine;
using SpriteRunner.Managers;

namespace SpriteRunner.Managers
{
	public struct PlatformQueueEntry
	{
		public Platform platformPrefab;
		public string platformKey;
	}
}
