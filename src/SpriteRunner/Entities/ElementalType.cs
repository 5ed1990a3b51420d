/*
 * Declares the two elemental kinds, fire and ice, as an enum.
 */
namespace SpriteRunner.Entities
{
	public enum ElementalType
	{
		Fire, Ice
	}
}
