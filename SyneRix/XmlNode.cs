using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using SyneRix.Helpers;
using System.Linq;

namespace SyneRix
{
    /// <summary>
    /// Provides a representation of an Xml node, that also handles
    /// how inner text and attributes are stored.
    /// </summary>
    public sealed class XmlNode
    {
        /// <summary>
        /// Null only for the root node; the parser walks back up through this when a closing tag is
        /// read.
        /// </summary>
        public readonly XmlNode Parent;

        public readonly String Name;

        public String InnerText { get; set; }

        public readonly XmlNodeList Children;

        public readonly XmlAttributeList Attributes;

        /// <summary>
        /// Creates a new Xml Node.
        /// </summary>
        /// <param name="parent">The node's parent</param>
        /// <param name="name">The name of the node</param>
        public XmlNode(XmlNode parent, String name)
        {
            this.Parent = parent;
            this.Name = name;

            // Both collections start empty so lookups on a leaf node return null or an empty
            // sequence instead of failing.
            Attributes = new XmlAttributeList();
            Children = new XmlNodeList();
            InnerText = "";
        }

        /// <summary>
        /// Creates a new Xml Node, storing a value within
        /// it.
        /// </summary>
        /// <param name="parent">The node's parent</param>
        /// <param name="name">The name of the node</param>
        public XmlNode(XmlNode parent, String name, String value)
        {
            Parent = parent;
            Name = name;

            Attributes = new XmlAttributeList();
            Children = new XmlNodeList();
            // A null value is stored as an empty string, matching the two-argument constructor.
            InnerText = value ?? "";
        }

        /// <summary>
        /// Attempts to find the first child node. Can
        /// return null.
        /// </summary>
        public XmlNode FirstChild()
        {
            // Returns null when the node has no children.
            return Children.FirstOrDefault();
        }

        /// <summary>
        /// Attempts to find the first child node with
        /// the specified node that matches the name
        /// specified as a parameter
        /// </summary>
        /// <param name="name">Name to search with</param>
        public XmlNode FirstChild(string name)
        {
            // Name matching is exact and case-sensitive; returns null when nothing matches.
            return Children.FirstOrDefault(t => t.Name == name);
        }

        /// <summary>
        /// Attempts to find the first node with the name
        /// specified.
        /// </summary>
        /// <param name="name">Name to search with</param>
        public XmlNode this[String name]
        {
            get
            {
                return Children.FirstOrDefault(t => t.Name == name);
            }
        }

        /// <summary>
        /// Attempts to search through all child nodes
        /// specified with the particular name, returning them
        /// all.
        /// </summary>
        /// <remarks>
        /// IEnumerable is used instead of a list since linq
        /// results are returned instead.
        /// </remarks>
        /// <param name="name">
        /// The name to search with
        /// </param>
        public IEnumerable<XmlNode> SelectNodes(String name)
        {
            // The result is a lazy query, so children added later still show up when it is
            // enumerated.
            return Children[name];
        }

        public T GetAttribute<T>(String name)
        {
            // A missing attribute yields default(T), e.g. 0 for int or Vector2.Zero.
            return GetAttribute<T>(name, default(T));
        }

        public T GetAttribute<T>(String name, T defaultValue)
        {
            Type targetType = typeof(T);

            // Checked first because the attribute list indexer throws on a missing name.
            int attrCount = Attributes.Count(u => u.Name == name);
            if (attrCount == 0)
            {
                return defaultValue;
            }

            String value = Attributes[name].Value;

            // Vectors are split on commas, e.g. "1.5,2" becomes (1.5, 2); Convert.ChangeType
            // cannot parse them from a string itself.
            if (targetType == typeof(Vector2))
            {
                return (T)Convert.ChangeType(XnaHelper.ParseVector2(value), typeof(Vector2), null);
            }
            else if (targetType == typeof(Vector3))
            {
                return (T)Convert.ChangeType(XnaHelper.ParseVector3(value), typeof(Vector3), null);
            }
            // Other types go through Convert.ChangeType, with numbers read with a point for
            // decimals whatever the current culture; bad text throws.
            return (T)Convert.ChangeType(Attributes[name].Value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// As we don't have access to the Microsoft Collections
    /// assemblies, we need to sort of recode it.
    /// </summary>
    public sealed class XmlNodeList : List<XmlNode>
    {
        /// <summary>
        /// Attempts to search through the node list,
        /// returning a linq query of nodes that match
        /// the parameter specified.
        /// </summary>
        /// <param name="name">
        /// The name to search with
        /// </param>
        public IEnumerable<XmlNode> this[String name]
        {
            get
            {
                return this.Where(t => t.Name == name);
            }
        }

        /// <summary>
        /// Validates whether a particular node exists within
        /// the list with the name specified
        /// </summary>
        /// <param name="name">Name to search with</param>
        public bool Has(String name)
        {
            // True when at least one child has this exact name; duplicates are allowed.
            return (this.Count(t => t.Name == name) > 0);
        }
    }
}
