/*
 * Shows and hides a GUI object with optional enter and leave clips played on its Animation
 * component, and reports when each finishes. Enable activates the object first so the clip can
 * play. Disable deactivates it only after the leave clip has run. Each callback fires after a wait
 * of the clip length divided by animationSpeed, or straight away within the call when no clip is
 * set.
 */
using UnityEngine;
using System.Collections;

namespace SpriteRunner.GUI
{
	[RequireComponent(typeof(Animation))]
	public class GuiAnimation : MonoBehaviour
	{
		public delegate void AnimationFinishedHandler();

		public AnimationClip enterAnimation;
		public AnimationClip leaveAnimation;
		public bool reverseEnter;
		public bool reverseLeave;

		public AnimationFinishedHandler onEnterAnimationFinished;
		public AnimationFinishedHandler onLeaveAnimationFinished;

		public float animationSpeed = 1.0f;

		public void Enable()
		{
			gameObject.SetActive(true);
			if(enterAnimation) PlayAnimation("enable", enterAnimation, reverseEnter);
			StartCoroutine(OnEnterAnimationFinished());
		}

		public void Disable()
		{
			if (leaveAnimation) PlayAnimation("disable", leaveAnimation, reverseLeave);
			StartCoroutine(OnLeaveAnimationFinished());
		}

		public void SetEnabled(bool enabled)
		{
			if(enabled)
			{
				Enable();
			}
			else
			{
				Disable();
			}
		}

		private IEnumerator OnEnterAnimationFinished()
		{
			// With animationSpeed 2, a 1 s clip waits 0.5 s.
			if(enterAnimation) yield return new WaitForSeconds(enterAnimation.length / animationSpeed);
            if (onEnterAnimationFinished != null)
            {
                onEnterAnimationFinished();
            }
		}

		private IEnumerator OnLeaveAnimationFinished()
		{
			// Deactivation happens before the callback, so the handler sees the object already
			// inactive.
			if(leaveAnimation) yield return new WaitForSeconds(leaveAnimation.length / animationSpeed);
			gameObject.SetActive(false);
			if(onLeaveAnimationFinished != null) onLeaveAnimationFinished();
		}

		/// <summary>
		/// The clip is added under a fixed name for enable or disable and then configured through
		/// that name.
		/// </summary>
		private void PlayAnimation(string name, AnimationClip clip, bool reverse)
		{
			animation.AddClip(clip, name);
			if(reverse)
			{
				animation[name].speed = -animationSpeed;
				// Reversed playback starts 0.01 s before the clip's end and runs toward 0 at the
				// same rate as forward playback.
				animation[name].time = clip.length - 0.01f;
			}
			else
			{
				animation[name].speed = animationSpeed;
				animation[name].time = 0;
			}
			animation.Play(name);
		}
	}
}
