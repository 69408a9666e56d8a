namespace TalreNo
{
    /// <summary>
    /// Determines how to read the GMFReader tag.
    /// </summary>
    internal enum GMFTag
    {
        /// <summary>
        /// Member names are the literal tags in the file, so renaming one breaks existing maps.
        /// </summary>
        title,
        author,
        positions,
        mesh,
        entity,
        key,
        spawn,
        finish,
        pickup
    }
    /// <summary>
    /// Determines how to interpret a mesh.
    /// </summary>
    public enum ObvofenMapMeshType
    {
        WorldMesh,

        /// <summary>
        /// The collision mesh, named WorldMesh.
        /// </summary>
        World = WorldMesh,

        /// <summary>
        /// Treated as a door.
        /// </summary>
        Door,

        Path,

        Other
    }
    /// <summary>
    /// Pickups are written with ToString and read back by name, so renaming a member breaks saved
    /// maps; reordering does not.
    /// </summary>
    public enum ObvofenMapPickupType
    {
        Unknown,
        WeaponLaserGun,
        WeaponPlasmaBeam,
        WeaponGravikPulsar,
        WeaponWaverCharge,
        WeaponPlasmaBurner,
        WeaponNovaBetty,
        WeaponArmedPoxy,
        WeaponWarhead,
        WeaponPulseDriver,
        HealthPickup,
        AmmoPickup,
        BossTrigger,
        Star,

        /// <summary>
        /// Skipped by the play scene; it makes no pickup entity.
        /// </summary>
        DuplicatorKey,

        // The names the game uses join the members above. A level's health, ammo and star
        // pickups have visible models; a weapon pickup's model (Front, Rear and so on) starts
        // hidden until its boss dies, except the PowerUp; and a boss drops the pickup its
        // handler takes.
        RecoverShield = HealthPickup,
        RecoverSuperWeaponAmmo = AmmoPickup,
        FullAmmoSuperWeapon = Star,
        OpenStar = Star,
        FrontA = WeaponPulseDriver,
        PulseAmmo = WeaponPulseDriver,
        RapidPulveriser = WeaponPulseDriver,
        FrontB = WeaponPlasmaBeam,
        PlasmaAmmo = WeaponPlasmaBeam,
        LeftRrontA = WeaponGravikPulsar,
        GravikAmmo = WeaponGravikPulsar,
        WeaponGiantClaw = WeaponGravikPulsar,
        LeftRrontB = WeaponPlasmaBurner,
        BurnerAmmo = WeaponPlasmaBurner,
        PlasmaBurner = WeaponPlasmaBurner,
        RightRrontA = WeaponArmedPoxy,
        ProxyAmmo = WeaponArmedPoxy,
        Proxy = WeaponArmedPoxy,
        RightRrontB = WeaponNovaBetty,
        NovaBetty = WeaponNovaBetty,
        RearA = WeaponWaverCharge,
        WaverCharger = WeaponWaverCharge,
        PowerUp = WeaponWarhead,
        WarheadAmmo = WeaponWarhead,

        /// <summary>
        /// A boss trigger takes the last hidden weapon model.
        /// </summary>
        RearB = BossTrigger
    }
    /// <summary>
    /// NotDoor marks meshes that are not doors; the rest are door states.
    /// </summary>
    public enum ObvofenMapDoorState
    {
        /// <summary>
        /// This is not a door.
        /// </summary>
        NotDoor,

        /// <summary>
        /// The door is open.
        /// </summary>
        Open,

        /// <summary>
        /// In the process of opening.
        /// </summary>
        Opening,

        /// <summary>
        /// The door is closed.
        /// </summary>
        Closed,

        /// <summary>
        /// In the process of locking.
        /// </summary>
        Locking,

        /// <summary>
        /// A closing door is locking: it ends Locked.
        /// </summary>
        Closing = Locking,

        /// <summary>
        /// The door is now locked.
        /// </summary>
        Locked
    }
    /// <summary>
    /// Parsed by name from entity lines, so these names must stay stable.
    /// </summary>
    public enum ObvofenMapEntityDirection
    {
        Forward,
        Backward,
        Left,
        Right,

        // Compass names for fixed entities such as turrets, beside the relative ones: north is
        // forward (-Z), so a turret's entity and its weapon read the same value.
        North = Forward,
        South = Backward,
        East = Right,
        West = Left
    }
}
