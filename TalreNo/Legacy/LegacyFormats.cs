using Microsoft.Xna.Framework;

namespace TalreNo.Legacy
{
    /// <summary>
    /// GetPosition treats any other value as Linear. Hermite reads DiagramPath.Tangents; without
    /// generated tangents it matches SmoothStep.
    /// </summary>
    public enum DiagramPathInterpolation
    {
        /// <summary>
        /// Constant rate of interpolation (extremely linear).
        /// </summary>
        Linear = 0,

        /// <summary>
        /// Rough rate of interpolation, smooth culmination.
        /// </summary>
        SmoothStep = 1,

        /// <summary>
        /// Uses tangents and accurate defined position (best for curved paths).
        /// </summary>
        Hermite = 2,
    }


    /// <summary>
    /// Public static fields rather than constants, so they can be reassigned at run time.
    /// </summary>
    public static class FormatConstants
    {
        public static string Str_FluidTrait = "Fluid";

        public static string Str_FloorTrait = "Floor";
        public static string Str_RailTrait = "Rail";
        public static string Str_DoorTrait = "Door";

        public static string Str_BouncerTrait = "Bouncer";
        public static string Str_ItemTrait = "Item";

        public static string Str_LavaPoolTrait = "Lava";

        public static string Str_AnimationTrait = "Anim";

        public static string Str_KillTrait = "Kill";
        public static string Str_TriggerTrait = "Trigger";

        public static string Str_IceFloorTrait = "Ice";
        public static string Str_UndergroundTrait = "Underground";

        public static string Str_FatalTrait = "Fatal";

        public static string Str_KeyTrait = "Key";
        public static string Str_DoorPrefix = "Door_";
    }
}
