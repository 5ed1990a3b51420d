/*
 * Fades the alpha of this object's sprite and mesh materials between zero and a target, with an
 * optional delay, and can fade in each time the object is enabled. FadeIn and FadeOut pick the
 * target, which is either the mesh material's alpha captured in Awake or maxAlpha, and then start
 * the UpdateFade coroutine. That coroutine writes the Alpha property each frame, and the Alpha
 * setter pushes the value into every material of both renderers. Only a fade out can deactivate
 * the object afterwards.
 */
using System.Collections;
using UnityEngine;
namespace SpriteRunner.Tools
{
    public class Fader : MonoBehaviour
    {
        public float fadeDelay;
        public float fadeTime = 1f;
        private float startingAlpha;
        private Coroutine coroutine;
        public bool fadeInOnEnable;
        public bool disableAfterFadeOut;
        public bool useStartingAlpha;
        private SpriteRenderer spriteRenderer;
        private MeshRenderer meshRenderer;
        private float maxAlpha = 1f;
        private float alpha;
        public float Alpha
        {
            get
            {
                return this.alpha;
            }
            set
            {
                // The backing field is set before SetAlpha runs, because SetAlpha reads the Alpha
                // property rather than its argument.
                this.alpha = value;
                this.SetAlpha(this.alpha);
            }
        }
        private void Awake()
        {
            this.spriteRenderer = this.GetComponent<SpriteRenderer>();
            this.meshRenderer = this.GetComponent<MeshRenderer>();
            if (this.useStartingAlpha && this.meshRenderer)
            {
                // This is read once; when there is no MeshRenderer, startingAlpha keeps its
                // default of 0.
                this.startingAlpha = this.meshRenderer.material.color.a;
            }
        }
        private void OnEnable()
        {
            if (this.fadeInOnEnable)
            {
                this.Alpha = 0f;
                this.FadeIn();
            }
        }
        [ContextMenu("Fade out")]
        public void FadeOut()
        {
            float targetAlpha = this.useStartingAlpha ? this.startingAlpha : this.maxAlpha;
            // A fade still running is stopped, so only the newest one writes the alpha.
            this.StopAllCoroutines();
            this.StartCoroutine(this.UpdateFade(targetAlpha, 0f));
        }
        [ContextMenu("Fade in")]
        public void FadeIn()
        {
            float targetAlpha = this.useStartingAlpha ? this.startingAlpha : this.maxAlpha;
            this.StopAllCoroutines();
            this.StartCoroutine(this.UpdateFade(0f, targetAlpha));
        }
        private IEnumerator UpdateFade(float startingAlpha, float endAlpha)
        {
            // The alpha snaps to the start value before the delay, so the object sits at that
            // alpha while waiting.
            this.Alpha = startingAlpha;
            yield return new WaitForSeconds(this.fadeDelay);
            float startTime = Time.time;
            float deltaAlpha = endAlpha - startingAlpha;
            // The alpha is interpolated linearly over fadeTime seconds of game time. For example,
            // a fade in to 1 with fadeTime 2 gives percent 0.25 and alpha 0.25 at 0.5 s elapsed.
            // With a fadeTime of 0 or less the loop never runs and the alpha jumps straight to
            // endAlpha.
            while (Time.time - startTime < this.fadeTime)
            {
                float elapsed = Time.time - startTime;
                float percent = elapsed / this.fadeTime;
                float currentAlpha = startingAlpha + percent * deltaAlpha;
                // The clamp keeps each frame's value within 0 to maxAlpha.
                this.Alpha = Mathf.Clamp(currentAlpha, 0f, this.maxAlpha);
                yield return null;
            }
            // The last loop frame stops short of percent 1, so the exact end value is written
            // here.
            this.Alpha = endAlpha;
            // Only a fade out deactivates the object.
            if (this.disableAfterFadeOut && endAlpha == 0f)
            {
                this.gameObject.SetActive(false);
            }
        }
        private void SetAlpha(float alpha)
        {
            if (this.spriteRenderer)
            {
                // Renderer.materials hands back this renderer's own material instances, so objects
                // sharing the same material asset are not faded with it.
                Material[] materials = this.spriteRenderer.materials;
                foreach (Material material in materials)
                {
                    Color color = material.color;
                    color.a = this.Alpha;
                    material.color = color;
                }
            }
            if (this.meshRenderer)
            {
                Material[] materials = this.meshRenderer.materials;
                foreach (Material material in materials)
                {
                    Color color = material.color;
                    color.a = this.Alpha;
                    material.color = color;
                }
            }
        }
    }
}
