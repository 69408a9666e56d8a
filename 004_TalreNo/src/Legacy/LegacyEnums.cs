namespace TalreNo.Legacy
{
    /// <summary>
    /// Determines the direction to advance in the path.
    /// </summary>
    public enum DiagramPathDirection
    {
        /// <summary>
        /// Advances in a natural order.
        /// </summary>
        Forward,

        /// <summary>
        /// Reverses directly in the order.
        /// </summary>
        Reverse
    }

    /// <summary>
    /// Determines how to interpolate between
    /// the points of the path.
    /// </summary>
    public enum DiagramPathInterpolation
    {
        /// <summary>
        /// Interpolates between the points linearly.
        /// </summary>
        Linear,

        /// <summary>
        /// Interpolates using SmoothStep().
        /// </summary>
        SmoothStep,

        /// <summary>
        /// Interpolates using Hermite().
        /// </summary>
        Hermite
    }

}
