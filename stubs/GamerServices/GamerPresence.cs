// Stand-in for XNA 4's gamer presence (the status line other players see), keeping the mode set.
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPresenceMode
    {
        BattlingBoss,
        CampaignMode,
        InSurvivalGame,
        Paused,
        Winning,
        AtMenu
    }

    public sealed class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }
}
