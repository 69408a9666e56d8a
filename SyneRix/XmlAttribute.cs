using System;

namespace SyneRix
{
    /// <summary>
    /// A node attribute that a particular node can have.
    /// </summary>
    public struct XmlAttribute
    {
        /// <summary>
        /// The name of the Xml attribute
        /// </summary>
        public readonly String Name;

        /// <summary>
        /// The inner value of the attribute
        /// </summary>
        public readonly String Value;

        /// <summary>
        /// Creates a new XmlAttribute to interact with
        /// </summary>
        /// <param name="name">Name of the attribute</param>
        /// <param name="value">The inner value</param>
        internal XmlAttribute(XmlNode owner, String name, String value)
        {
            this.Name = name;
            this.Value = value;
        }
    }
}
