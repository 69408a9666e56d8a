namespace Obvofen.Core.Pooling
{
    /// <summary>
    /// Names for the textures of PlayScene's AnimationPool, by their index in its list: the
    /// Waver Charger's pulse is the fifth.
    /// </summary>
    public static class Animations
    {
        public static class AnimationTypes
        {
            public const int WaverCharger = 4;
        }
    }
}
