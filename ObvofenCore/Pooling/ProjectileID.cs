namespace Obvofen.Core
{
    /// <summary>
    /// The projectile groups the bosses' own weapons shoot.
    /// </summary>
    public enum ProjectileID : short
    {
        GiantClawFish = ProjectileType.GiantClawFishWeapon,
        DeathTankCannon = ProjectileType.EnemyNovaBetty,
        DeathTankTurret = ProjectileType.WallTurretCannon
    }
}
