/*
 * The alignment values are signed: left is -1, center is 0 and right is 1.
 */
namespace SpriteRunner.GUI.Font {
    public enum FontAlign {
        Left = -1,
        Center = 0,
        Right = 1
    }
}
