/*
 * Queues sprite messages and shows them one at a time on the attached SpriteRenderer, animating
 * their transparency. Callers enqueue through ShowSprite or ShowMessage. Each frame
 * UpdateComponent checks whether a chain is running, and if not, dequeues the next message and
 * starts either a sine pulse or a fade-in, hold and fade-out chain. The _displayCoroutine handle
 * is the shared busy flag. It is set when a chain starts and cleared only by the chain's final
 * step, so two messages never overlap. The Immediate variants stop the running chain and drop
 * everything queued before adding the new message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace SpriteRunner.GUI.Components.MessageDisplay
{
    public class MessageDisplay : GuiComponent
    {
        /// <summary>
        /// The setter keeps the RGB read from the material and replaces only the alpha, so the
        /// sprite's tint is not lost while fading.
        /// </summary>
        private float Alpha
        {
            get
            {
                return _spriteRenderer.material.color.a;
            }

            set
            {
                Color c = _spriteRenderer.material.color;
                c.a = value;
                _spriteRenderer.color = c;
            }
        }

        /// <summary>
        /// Stays true for the whole chain, including the nested Show and FadeOut, because only the
        /// outer FadeIn or ShowPulsate handle is stored.
        /// </summary>
        public bool IsDisplaying
        {
            get
            {
                return _displayCoroutine != null;
            }            
        }

        private const float maxAlpha = 1.0f;

        private SpriteRenderer _spriteRenderer;

        private Queue<Message> messages = new Queue<Message>();

        private Coroutine _displayCoroutine;
        public Sprite spriteHeadshot;
        public AudioClip soundHeadshot;
        /// <summary>
        /// Read by every animation step. It is replaced only while idle, so a running chain keeps
        /// seeing its own message.
        /// </summary>
        private Message _currentMessage;

        protected override void Initialize()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// Starts at most one message per frame, and only when idle.
        /// </summary>
        protected override void UpdateComponent()
        {
            if (IsDisplaying == false)
            {
                if (messages.Count > 0)
                {
                    _currentMessage = messages.Dequeue();
                    _spriteRenderer.sprite = _currentMessage.sprite;
                    // Zeroed before the chain starts so the new sprite does not appear at the
                    // previous message's opacity for a frame.
                    Alpha = 0;

                    if (_currentMessage.pulsate)
                    {
                        _displayCoroutine = StartCoroutine(ShowPulsate());
                    }
                    else
                    {
                        _displayCoroutine = StartCoroutine(FadeIn());
                    }
                }
            }
        }

        /// <summary>
        /// Alpha rises linearly with elapsed time. With fadeInTime 0.5, alpha is 0.5 at 0.25 s.
        /// With a fadeInTime of 0 or less, the first pass goes straight to the else branch.
        /// </summary>
        IEnumerator FadeIn()
        {
            float tStart = Time.time;

            while (true)
            {
                float deltaTime = Time.time - tStart;
                if (deltaTime < _currentMessage.fadeInTime)
                {
                    float f = (deltaTime / _currentMessage.fadeInTime) * maxAlpha;
                    Alpha = Mathf.Clamp(f, 0, maxAlpha);
                    yield return null;
                }
                else
                {
                    Alpha = maxAlpha; // Ensure that we're visible
                    // Waiting on the nested chain keeps this coroutine alive until FadeOut has
                    // cleared the busy handle.
                    yield return StartCoroutine(Show());
                    yield break;
                }
            }
        }

        /// <summary>
        /// Each frame tCurrent advances by deltaTime times pulsateSpeed and alpha is
        /// |sin(tCurrent)|, so each half-period of π is one rise and fall.
        /// </summary>
        IEnumerator ShowPulsate()
        {
            float tCurrent = 0;
            // Runs the sine in scaled time. With duration 1.5 and speed 4, tEnd is 6, and it is
            // floored to a whole number of half-periods, π about 3.14, so the pulse ends near
            // zero alpha.
            float tEnd = _currentMessage.duration * _currentMessage.pulsateSpeed;

            // At least one half-period, so a tEnd below π still pulses once rather than being
            // skipped.
            float tReq = Mathf.Max(1, Mathf.FloorToInt(tEnd / Mathf.PI)) * Mathf.PI;

            // The last step can overshoot tReq, which is why alpha is forced to 0 after the loop.
            while (tCurrent < tReq)
            {
                tCurrent += Time.deltaTime * _currentMessage.pulsateSpeed;
                Alpha = Mathf.Abs((float)Math.Sin(tCurrent));

                yield return null;
            }

            Alpha = 0;
            _displayCoroutine = null;
        }

        /// <summary>
        /// Holds the sprite at full alpha for the message's duration in seconds before fading out.
        /// </summary>
        IEnumerator Show()
        {
            yield return new WaitForSeconds(_currentMessage.duration);
            yield return StartCoroutine(FadeOut());            
        }

        IEnumerator FadeOut()
        {
            float tStart = Time.time;

            while(true)
            {
                float deltaTime = Time.time - tStart;
                if (deltaTime < _currentMessage.fadeOutTime)
                {
                    // f falls from 1 to 0. With fadeOutTime 0.5, alpha is 0.75 at 0.125 s.
                    float f = 1.0f - maxAlpha * (deltaTime / _currentMessage.fadeOutTime);
                    Alpha = Mathf.Clamp(f, 0, maxAlpha);
                    yield return null;
                }
                else
                {
                    Alpha = 0;
                    // Clearing the handle ends the busy state and lets UpdateComponent start the
                    // next queued message.
                    _displayCoroutine = null;
                    yield break;
                }
            }
        }
        
        public void ShowSprite(Sprite sprite)
        {
            Message m = new Message(sprite, 1.5f);
            // Queued behind any message already waiting.
            ShowMessage(m);
        }

        public void ShowSpriteImmediate(Sprite sprite)
        {
            Reset();
            ShowSprite(sprite);
        }   

        public void ShowMessage(Message message)
        {
            messages.Enqueue(message);
        }

        public void ShowMessageImmediate(Message message)
        {
            Reset();
            ShowMessage(message);
        }

        /// <summary>
        /// StopAllCoroutines also stops the nested Show and FadeOut. Nulling the handle makes the
        /// next UpdateComponent treat the display as idle. Alpha is left as it is until the next
        /// message zeroes it.
        /// </summary>
        private void Reset()
        {
            if (IsDisplaying)
            {
                StopAllCoroutines();
                _displayCoroutine = null;
            }

            messages.Clear();
        }
    }
}
