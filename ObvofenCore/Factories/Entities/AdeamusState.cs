namespace Obvofen.Core.Factories.Entities
{
    /// <summary>
    /// The Adeamus entity may be shooting, have its shield up, or be breaking apart.
    /// </summary>
    public enum AdeamusState
    {
        /// <summary>
        /// Fire is value 0, the default for an unassigned Adeamus state.
        /// </summary>
        Fire, Shield,

        /// <summary>
        /// Badly damaged: the shield is down and every intact segment sprays shots.
        /// </summary>
        Exploding
    }
}
