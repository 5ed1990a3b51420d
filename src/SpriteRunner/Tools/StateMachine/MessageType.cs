/*
 * Message kinds for the state machine, covering character, weapon and turret events.
 */
namespace SpriteRunner.Tools.StateMachine 
{
    public enum MessageType 
    {
		CharacterHit,
		CharacterDie,
		WeaponShoot,
		WeaponHolster,
		TurretUnholster
    }
}
