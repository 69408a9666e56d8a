namespace Obvofen.Core
{
    /// <summary>
    /// Fonts used by UI elements (Could be switched with a stylesheet/skin)
    /// </summary>
    public enum UIFontSize
    {
        /// <summary>
        /// Regular12 is the default; the statistics screen uses Bold14 and Bold24.
        /// </summary>
        Regular12, Regular14, Regular16, Bold12, Bold14, Bold16, Bold24
    }
}
