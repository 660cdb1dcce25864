/*
 * States an entity can be in, covering movement, combat, cooldown and protection such as
 * Invulnerable and Shielded.
 */
namespace ArcadeTowerDefense
{
    public enum EntityState
    {
        Idle,
        PursuingNodePath,
        PursuingPlayer,
        Damaged,
        Destroyed,
        Targetting,
        Firing,
        CoolingDown,
        Disabled,
        Dashing,
        Invulnerable,
        Shielded
    }
}
