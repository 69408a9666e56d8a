using System;
using System.Collections.Generic;
using System.Linq;

namespace SyneRix
{
    /// <summary>
    /// A list of xml attributes
    /// </summary>
    public sealed class XmlAttributeList : List<XmlAttribute>
    {
        /// <summary>
        /// Attempts to search through the particular list
        /// provided for a particular attribute
        /// </summary>
        /// <param name="name">
        /// The name to search for
        /// </param>
        public XmlAttribute this[String name]
        {
            get
            {
                var searchResults = this.Where(t => t.Name == name);
                if (searchResults.Count() == 0)
                {
                    // Throws rather than returning a default because XmlAttribute is a struct and
                    // has no null.
                    throw new ArgumentException("Unable to find attribute named " + name);
                }
                // With duplicate names the first one added wins.
                return searchResults.FirstOrDefault();
            }
        }

        /// <summary>
        /// Checks if a particular node has the name
        /// specified.
        /// </summary>
        /// <param name="name">The name to search with</param>
        /// <returns>
        /// Whether a particular attribute with the name
        /// specified exists
        /// </returns>
        public bool Has(String name)
        {
            return (this.Count(t => t.Name == name) > 0);
        }

        public String TryGetValue(String name)
        {
            if (!Has(name))
            {
                // An empty string means both "missing" and "present but empty".
                return "";
            }
            return this[name].Value;
        }

        public String TryGetValue(String name, String defaultValue)
        {
            if (!Has(name))
            {
                // The default is only used when the name is missing, not when the value is empty.
                return defaultValue;
            }
            return this[name].Value;
        }
    }
}
