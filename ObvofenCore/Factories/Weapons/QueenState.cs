/*
 * Queen states: none, shooting projectiles, or shooting laser beams.
 */
namespace Obvofen.Core.Factories.Weapons
{
    public enum QueenState
    {
        None,
        ShootingProjectiles,
        ShootingLaserBeams,
    }
}
