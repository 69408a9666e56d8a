using System;
using System.IO;
using System.Linq;

namespace SyneRix
{
    /// <summary>
    /// A simple lightweight XML document parser
    /// </summary>
    public sealed class XmlDocument
    {
        /// <summary>
        /// Only the first two entries, '&lt;' and '&gt;', are used to find tag bounds.
        /// </summary>
        static readonly char[] chars = new char[] { '<', '>', '/', '"', '=' };
        public readonly XmlNode RootNode;

        public readonly Version XmlVersion;

        public readonly String XmlEncoding;

        /// <summary>
        /// Attempts to search through the root node to find
        /// another node with the particular name specified.
        /// </summary>
        /// <param name="name">The name to search upon</param>
        public XmlNode this[String name]
        {
            get
            {
                // Looks only at direct children of the root, returning the first match or null.
                return RootNode.Children[name].FirstOrDefault();
            }
        }

        internal XmlDocument(Version xmlVersion, String xmlEncoding, XmlNode rootNode)
        {
            this.XmlVersion = xmlVersion;
            this.XmlEncoding = xmlEncoding;
            this.RootNode = rootNode;
        }

        /// <summary>
        /// Creates a new Xml document from a source code string.
        /// </summary>
        /// <param name="buffer">The source code of the document</param>
        public static XmlDocument FromSourceCode(String buffer)
        {
            // Variables used for parsing the xml data
            long charPos = 0;
            String nextTag = "";
            XmlNode lastNode = null;
            XmlNode rootNode = null;
            String contentBetween = "";
            int length = 0;
            Version xmlVersion = new Version(1, 0);
            // These defaults stay when the declaration lacks either version or encoding.
            String xmlEncoding = "UTF-8";

            // Newlines become spaces, so names, attributes and words on separate lines stay apart
            buffer = buffer.Replace("\r", "").Replace("\n", " ");

            // Stops when no further complete "<...>" pair is found, so trailing text after the
            // last tag is dropped.
            while (!String.IsNullOrEmpty(nextTag = ReadNextTag(ref buffer, ref charPos, out contentBetween, out length)))
            {
                // Create a new reader based on the tag we have been given
                XmlTagReader reader = new XmlTagReader(nextTag);

                // Move onto position
                charPos += length + contentBetween.Length;

                // Declarations and processing instructions never become nodes.
                if (reader.Ignore)
                {
                    if (reader.TagName == "?xml" && reader.Attributes.ContainsKey("version") && reader.Attributes.ContainsKey("encoding"))
                    {
                        // Throws if the version text is not a dotted number such as "1.0".
                        xmlVersion = new Version(reader.Attributes["version"]);
                        xmlEncoding = reader.Attributes["encoding"];
                    }
                    continue;
                }

                // The first non-ignored tag becomes the root whatever its category, including a
                // closing tag.
                if (lastNode == null)
                {
                    // Create the root node
                    lastNode = new XmlNode(null, reader.TagName);
                    rootNode = lastNode;
                    lastNode.InnerText = contentBetween;

                    // Add inner attributes, if there are any
                    if (reader.Attributes != null)
                    {
                        foreach (String fKey in reader.Attributes.Keys)
                        {
                            String fValue = reader.Attributes[fKey];
                            lastNode.Attributes.Add(new XmlAttribute(lastNode, fKey, fValue));
                        }
                    }
                }
                else if (reader.Category == XmlTagReader.TagCategory.Open)
                {
                    // If the node does not have the same name as the one
                    // we are currently using
                    if (reader.TagName != lastNode.Name)
                    {
                        // Create the new node, and make it a child of the
                        // last node. Also give it a parent for reference.
                        XmlNode newNode = new XmlNode(lastNode, reader.TagName);
                        // Only an open tag with a different name than the current node descends;
                        // an open tag reusing the current name is skipped and does not nest.
                        lastNode.Children.Add(newNode);
                        lastNode = newNode;

                        // Add inner attributes, if there are any
                        if (reader.Attributes != null)
                        {
                            foreach (String fKey in reader.Attributes.Keys)
                            {
                                String fValue = reader.Attributes[fKey];
                                lastNode.Attributes.Add(new XmlAttribute(lastNode, fKey, fValue));
                            }
                        }
                    }
                }
                else if (reader.Category == XmlTagReader.TagCategory.SelfEnclosed)
                {
                    // Well this is abit complex.. but do all the steps as above and
                    // add it as a child.. but don't change the lastNode (AKA the parent)
                    XmlNode newNode = new XmlNode(lastNode, reader.TagName);
                    // Self-closing tags are leaves, so the current parent stays in place.
                    lastNode.Children.Add(newNode);

                    // Add inner attributes, if there are any
                    if (reader.Attributes != null)
                    {
                        foreach (String fKey in reader.Attributes.Keys)
                        {
                            String fValue = reader.Attributes[fKey];
                            // The attribute receives lastNode, the parent, as its owner argument
                            // rather than newNode.
                            newNode.Attributes.Add(new XmlAttribute(lastNode, fKey, fValue));
                        }
                    }
                }
                else if (reader.Category == XmlTagReader.TagCategory.Closed && reader.TagName == lastNode.Name)
                {
                    // Set the inner text and jump back to the older node. That way, we can keep reusing them too.
                    lastNode.InnerText = contentBetween;
                    // A closing tag that does not match the current node name is ignored, so
                    // mismatched markup leaves the tree one level deeper.
                    lastNode = lastNode.Parent;
                }
                if (lastNode == null)
                {
                    // Closing the root ends parsing; anything after it is not read.
                    break;
                }
            }
            return new XmlDocument(xmlVersion, xmlEncoding, rootNode);
        }

        /// <summary>
        /// Loads an XmlDocument from a stream provided
        /// </summary>
        /// <param name="stream">Stream to actually read from</param>
        public static XmlDocument FromStream(Stream stream)
        {
            XmlDocument document = null;
            // Disposing the reader also closes the stream, so callers cannot reuse it afterwards.
            using (StreamReader reader = new StreamReader(stream))
            {
                document = FromSourceCode(reader.ReadToEnd());
            }
            return document;
        }

        /// <summary>
        /// Attempts to load an XmlDocument from a file specified based on its name.
        /// </summary>
        /// <param name="filename">The filename to use</param>
        public static XmlDocument FromFilename(String filename)
        {
            // The file stream is closed by FromStream once reading finishes.
            return FromStream(File.OpenRead(filename));
        }

        static String ReadNextTag(ref String buffer, ref long charPos, out String contentBetween, out int length)
        {
            contentBetween = ""; length = 0;
            // charPos is kept as a long but cast to int, so buffers are limited to int range
            // anyway.
            int nextTagPos = buffer.IndexOf(chars[0], (int)charPos);
            if (nextTagPos == -1)
            {
                return ""; // can't read no more
            }

            int nextTagEndPos = buffer.IndexOf(chars[1], nextTagPos);
            // The second test can never be true since the search starts at nextTagPos; -1 covers
            // the missing case.
            if (nextTagEndPos == -1 || nextTagEndPos < nextTagPos)
            {
                return ""; // can't read no more
            }

            // Get length
            length = (nextTagEndPos - nextTagPos) + 1;
            // Text from the current position up to the next '<', used as inner text by the caller.
            contentBetween = buffer.Substring((int)charPos, (nextTagPos - (int)charPos));
           
            // <a___>
            // ^--- we need to skip past this.. if this is a closed tag
            if (contentBetween.Contains(">"))
            {
                // Drops anything up to and including a '>' that appears in the text, keeping only
                // what follows it.
                contentBetween = contentBetween.Substring(contentBetween.IndexOf(">") + 1);
            }
            return buffer.Substring(nextTagPos, length);
        }
    }
}
