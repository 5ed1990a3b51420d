/*
 * Lists the four causes a player's death can be given.
 */
namespace SpriteRunner.Entities.Player
{
	public enum PlayerDeathCause
	{
		Melted,
		Extinguished,
		Fell,
		TooSlow
	}
}
