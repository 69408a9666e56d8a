// Stand-in for XNA 4's GamerServices.MessageBoxIcon, with the members the game names.
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
        Alert
    }
}
