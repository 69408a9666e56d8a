/*
 * A list of UI elements that can also be indexed by element name.
 */
#region Using Statements

using System.Collections.Generic;
using System.Linq;

#endregion

namespace Obvofen.Core
{
    /// <summary>
    /// Specialized list for UIElements with flexibility.
    /// </summary>
    public sealed class UIElementCollection : List<UIElement>
    {
        public UIElement this[string name]
        {
            get
            {
                // Returns the first element with that name, or null if no element matches.
                return this.FirstOrDefault(t => t.Name == name);
            }
        }
    }
}
