/*
 * Fades the instruction screen in and out by driving every Fader among its children. Awake
 * collects the faders and sets their fade time to 0.3 s. Start fades them in. FadeOut, which
 * GameManager calls when the game starts, fades them out and disables this object's BoxCollider.
 */
using SpriteRunner.Entities.Player;
using SpriteRunner.GUI.Components;
using SpriteRunner.Tools;
using System.Collections.Generic;
using UnityEngine;

namespace SpriteRunner.GUI
{
    public class InstructionsMenu : Singleton<InstructionsMenu>
    {
        private Fader[] faders;

        private List<SpriteRenderer> renderers;
        private List<TextMesh> textMeshes;

        public GameObject background;
        public GameObject indicatorJump;
        public GameObject indicatorSlide;
        public GameObject indicatorTransform;
        public GameObject indicatorFire;
        public GameObject indicatorIce;

        public Button buttonStart;

        private void Awake()
        {
            // Collected once here, so faders added later are not driven.
            faders = GetComponentsInChildren<Fader>();

            foreach(Fader fader in faders)
            {
                fader.fadeTime = 0.3f;
            }
        }

        private void Start()
        {
            FadeIn();
        }

        private void Update()
        {
        }

        [ContextMenu("Fade in")]
        public void FadeIn()
        {
            foreach (Fader fader in faders)
            {
                fader.FadeIn();
            }
        }

        [ContextMenu("Fade out")]
        public void FadeOut()
        {
            foreach (Fader fader in faders)
            {
                fader.FadeOut();
            }

            BoxCollider thisCollider = GetComponent<BoxCollider>();
            // A disabled collider is not hit by the raycasts GuiManager uses, so the fading screen
            // stops catching presses.
            thisCollider.enabled = false;
        }
    }
}
