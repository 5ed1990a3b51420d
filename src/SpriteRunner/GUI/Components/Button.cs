/*
 * A clickable GUI component. When the mouse is released over its collider, it raises the inherited
 * click event, then hides objectDisable and shows objectEnable. Objects carrying a GuiAnimation
 * are toggled through its SetEnabled instead of SetActive.
 */
using UnityEngine;

namespace SpriteRunner.GUI.Components
{
    [RequireComponent( typeof(BoxCollider) )]
    public class Button : GuiComponent
    {
        public GameObject objectDisable;
        public GameObject objectEnable;

        private void OnMouseUp()
        {
            Debug.Log("Mouse Clicked");
            Click();
        }

        public override void Click()
        {
            // The base click runs first, so onClicked listeners fire before the objects are
            // toggled.
            base.Click();

            // Either target may be left empty; Unity's object truth test skips it.
            if (objectDisable)
            {
                SetObjectEnabled(objectDisable, false);
            }
            if (objectEnable)
            {
                SetObjectEnabled(objectEnable, true);
            }
        }

        private void SetObjectEnabled(GameObject go, bool enabled)
        {
            GuiAnimation animation = go.GetComponent<GuiAnimation>();
            if (animation)
            {
                animation.SetEnabled(enabled);
            }
            else
            {
                go.SetActive(enabled);
            }
            
        }
    }
}
