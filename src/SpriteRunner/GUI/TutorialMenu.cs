/*
 * Singleton that holds a reference to a help TextMesh and has no behaviour of its own.
 */
using UnityEngine;
using SpriteRunner.Tools;
using SpriteRunner.GUI.Components;

namespace SpriteRunner.GUI 
{
	public class TutorialMenu : Singleton<TutorialMenu>
	{
		public TextMesh textHelp;
	}
}
