// Stand-in for XNA 4's GamerServicesComponent: a GameComponent that does nothing more.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
