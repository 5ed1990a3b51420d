using SpriteRunner.Tools;
using UnityEngine;

namespace SpriteRunner.Managers
{
    /// <summary>
    /// Reads keys and touches. "Initiate" is true on the frame a key goes down or a touch begins,
    /// "Maintain" while it is held. Touch zones: the left half of the screen switches element, the
    /// upper right quarter jumps and the lower right quarter slides.
    /// </summary>
    public class InputManager : Singleton<InputManager>
    {
        private enum TouchZone
        {
            Jump,
            Slide,
            ElementalSwitch
        }

        public bool GetInitiateJump()
        {
            return Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.Space) || IsTouched(TouchZone.Jump, true);
        }

        public bool GetMaintainJump()
        {
            return Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.Space) || IsTouched(TouchZone.Jump, false);
        }

        public bool GetInitiateSlide()
        {
            return Input.GetKeyDown(KeyCode.DownArrow) || IsTouched(TouchZone.Slide, true);
        }

        public bool GetMaintainSlide()
        {
            return Input.GetKey(KeyCode.DownArrow) || IsTouched(TouchZone.Slide, false);
        }

        public bool GetInitiateElementalSwitch()
        {
            return Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow) || IsTouched(TouchZone.ElementalSwitch, true);
        }

        /// <summary>
        /// True when a touch in the zone began this frame (initiate), or is still down (maintain).
        /// </summary>
        private bool IsTouched(TouchZone zone, bool initiate)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                bool active = initiate ? touch.phase == TouchPhase.Began
                                       : touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
                if (!active) continue;

                TouchZone touchZone;
                if (touch.position.x < Screen.width / 2)
                    touchZone = TouchZone.ElementalSwitch;
                else if (touch.position.y >= Screen.height / 2)
                    touchZone = TouchZone.Jump;
                else
                    touchZone = TouchZone.Slide;

                if (touchZone == zone) return true;
            }
            return false;
        }
    }
}
