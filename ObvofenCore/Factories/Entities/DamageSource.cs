/*
 * Identifies whether damage came from the player, a boss or an enemy.
 */
namespace Obvofen.Core.Factories.Entities
{
    public enum DamageSource
    {
        Player, Boss, Enemy
    }
}
