/*
 * Holds the score TextMesh as a singleton; Awake and Refresh both reset its text to "0".
 */
using UnityEngine;
using SpriteRunner.Tools;
using SpriteRunner.Managers;

namespace SpriteRunner.GUI
{
	public class Hud : Singleton<Hud>
	{
		public TextMesh textScore;

		private void Awake()
		{
			Refresh();
		}

		public void Refresh()
		{
			textScore.text = "0";
		}
	}
}
