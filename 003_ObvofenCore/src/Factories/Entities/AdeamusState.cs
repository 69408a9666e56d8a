namespace Obvofen.Core.Factories.Entities
{
    /// <summary>
    /// The Adeamus entity may be shooting or have its shield up.
    /// </summary>
    public enum AdeamusState
    {
        /// <summary>
        /// Fire is value 0, the default for an unassigned Adeamus state.
        /// </summary>
        Fire, Shield
    }
}
