namespace Obvofen.Core
{
    /// <summary>
    /// Directions for the thumbsticks, which don't have them.
    /// </summary>
    public enum ThumbDirection
    {
        /// <summary>
        /// Lets IsClicked treat a stick deflection like a directional button press.
        /// </summary>
        Left, Right, Up, Down
    }
}
