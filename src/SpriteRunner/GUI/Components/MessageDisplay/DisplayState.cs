/*
 * Four phases of a message display: idle, fading in, showing, fading out.
 */
namespace SpriteRunner.GUI.Components.MessageDisplay 
{
    public enum DisplayState
    {
        Idle,
        FadingIn,
        Displaying,
        FadingOut
    }
}
