namespace Obvofen.Core
{
    /// <summary>
    /// The group ids of the projectile groups ProjectilePool.Create registers; a shot is updated,
    /// drawn and tested only under an id a group holds. The ids run in the order Create adds the
    /// groups, with the Eye Bot's cannon last.
    /// </summary>
    public static class ProjectileType
    {
        public const short PlayerLaser = 0;
        public const short PlayerPlasmaCannon = 1;
        public const short QuadBotWeapon = 2;
        public const short DuTankWeapon = 3;
        public const short ClawFishWeapon = 4;
        public const short LaserTurretWeapon = 5;
        public const short BugBotWeapon = 6;
        public const short PlayerRapidPulveriser = 7;
        public const short PlayerGravikPulsar = 8;
        public const short PlayerPlasmaBurner = 9;
        public const short WallTurretCannon = 10;
        public const short GiantClawFishWeapon = 11;
        public const short AdeamusBlast = 12;
        public const short PlayerProxy = 13;
        public const short PlayerNovaBetty = 14;
        public const short EnemyNovaBetty = 15;
        public const short PlayerWarhead = 16;
        public const short EyeBotPlasmaCannon = 17;

        // Names with no group of their own fly in the group of the weapon that fires them.
        public const short SkarKageLaser = PlayerGravikPulsar;
        public const short SkarKagePlasmaCannon = PlayerPlasmaCannon;
        public const short EnemyProjectile = DuTankWeapon;
        public const short AdeBoss = AdeamusBlast;
        public const short AdeExploder = AdeamusBlast;
    }
}
