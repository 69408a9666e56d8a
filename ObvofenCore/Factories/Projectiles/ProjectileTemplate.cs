namespace Obvofen.Core.Factories.Projectiles
{
    /// <summary>
    /// Projectile templates: the plain names are positions in ProjectilePool.Groups (a weapon's
    /// ProjectileIndex, the HUD icon), the Player names the group ids those weapons shoot.
    /// </summary>
    public enum ProjectileTemplate : short
    {
        Laser = ProjectileType.QuadBotWeapon,
        PlayerPlasmaCannon = ProjectileType.PlayerPlasmaBurner,
        PlasmaCannon = ProjectileType.WallTurretCannon,
        PlayerNovaBetty = ProjectileType.PlayerWarhead,
        NovaBetty = ProjectileType.PlayerWarhead + 1
    }
}
