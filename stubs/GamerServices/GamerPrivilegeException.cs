// Stand-in for XNA 4's GamerPrivilegeException (an account without the privilege for an action).
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerPrivilegeException : Exception
    {
    }
}
