namespace TalreNo.Legacy
{
    /// <summary>
    /// Defines which direction a path should be followed in.
    /// </summary>
    public enum DiagramPathDirection
    {
        /// <summary>
        /// [Any] 0 -> 1
        /// </summary>
        Forward = 0,
        /// <summary>
        /// [Any] 1 -> 0
        /// </summary>
        Backward = 1,
    }
}
