namespace Obvofen.Core.Factories.Scenes
{
    /// <summary>
    /// The type of this option.
    /// <para>Numeric argument options decrease/increase, indicating change in value (i.e: Volume Slider)</para>
    /// </summary>
    public enum MainMenuOptionType
    {
        /// <summary>
        /// Numeric is value 0, the default for an unassigned option type.
        /// </summary>
        Numeric, Enum
    }
}
