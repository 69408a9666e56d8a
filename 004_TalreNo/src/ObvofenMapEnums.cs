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
        Star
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
        Right
    }
}
