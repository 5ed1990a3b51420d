/*
 * Plain data describing a sprite message and how long it shows. Defaults are 0.05 for fade-in, 1.0
 * for fade-out and 2.0 for pulsate speed. The two-argument constructor keeps every default, the
 * four-argument one sets both fade times, and the three-argument one turns pulsing on with its
 * speed.
 */
using UnityEngine;

namespace SpriteRunner.GUI.Components.MessageDisplay
{
    public class Message
    {
        public Sprite sprite;
        public float duration;
        public bool pulsate;
        public float fadeInTime = 0.05f;
        public float fadeOutTime = 1.0f;
        public float pulsateSpeed = 2.0f;

        public Message( Sprite sprite, float duration)
        {
            this.sprite = sprite;
            this.duration = duration;
        }

        public Message( Sprite sprite, float fadeInTime, float fadeOutTime, float duration)
        {
            this.sprite = sprite;
            this.fadeInTime = fadeInTime;
            this.fadeOutTime = fadeOutTime;
            this.duration = duration;
        }

        /// <summary>
        /// desiredTime is stored as duration; the fade times keep their defaults.
        /// </summary>
        public Message( Sprite sprite, float pulsateSpeed, float desiredTime)
        {
            this.sprite = sprite;
            this.duration = desiredTime;
            this.pulsateSpeed = pulsateSpeed;
            this.pulsate = true;
        }
    } 
}
