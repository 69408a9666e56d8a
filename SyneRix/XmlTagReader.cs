using System;
using System.Collections.Generic;
using System.Linq;

namespace SyneRix
{
    internal struct XmlTagReader
    {
        enum ReadType
        {
            None,
            TagName,
            AttName,
            AttValue
        }

        /// <summary>
        /// The category of the tag
        /// </summary>
        public enum TagCategory
        {
            /// <summary>
            /// A tag is classed by its first and last characters only.
            /// </summary>
            Open, // If its just <something>
            Closed, // </something>
            SelfEnclosed // <something/> and <?something?>
        }

        public readonly String TagName;

        public readonly Dictionary<String, String> Attributes;

        public TagCategory Category;

        public bool Ignore;
        
        /// <summary>
        /// Attempts to read the current tag provided.
        /// </summary>
        /// <param name="tagLine">Provide a complete xml tag</param>
        public XmlTagReader(String tagLine)
        {
            /*
             * I accept a format of "<tagName attrName="attrValue" even_another="hello">"
             * 
             * Its not hard to use too. Its here that we read the name of the tag, and read
             * attribute names and values
             */
            if (tagLine.EndsWith("/>") || tagLine.StartsWith("<?"))
            {
                Category = TagCategory.SelfEnclosed;
            }
            else if (tagLine.StartsWith("</"))
            {
                Category = TagCategory.Closed;
            }
            else
            {
                Category = TagCategory.Open;
            }

            // Replace tags with no spaces in between them
            String tagLineCopy = tagLine.Replace("<", "").Replace(">", "").Trim();
            
            // Check if there is already no value in the tag
            if (!tagLine.Contains('"'))
            {
                // Strips the slash of "</a>" or "<a/>" so closing and opening names compare equal.
                TagName = tagLineCopy.TrimStart('/').TrimEnd('/');
                // Attributes stay null here, which is why callers check for null before iterating.
                this.Attributes = null;
            }
            else
            {
                // Variables for the technical stuff
                ReadType readType = ReadType.TagName;
                String readTagNameValue = "";
                String readAttNameValue = "";
                String readAttValue = "";
                this.Attributes = new Dictionary<string,string>();

                for (int i = 0; i < tagLineCopy.Length; i++)
                {
                    char thisChar = tagLineCopy[i];

                    // Begin reading the type
                    switch (thisChar)
                    {
                        // Spaces outside values are dropped, so "a b" as a name becomes "ab";
                        // inside a value they are kept.
                        case ' ':
                            if (readType == ReadType.TagName)
                            {
                                // The first space ends the tag name; a self-closing '/' without
                                // attributes would otherwise be read into the name.
                                readType = ReadType.AttName;
                            }
                            else
                            {
                                // At the end of an attribute value
                                // so we should allow it to add the
                                // whitespace
                                if (readType == ReadType.AttValue)
                                {
                                    readAttValue += thisChar;
                                }
                            }
                            break;
                        case '"':
                            // The opening quote is appended to the value and the next quote ends
                            // it; a quote outside a value is discarded.
                            if (readType == ReadType.AttValue)
                            {
                                // To continue reading the type
                                if (readAttValue.Contains('"'))
                                {
                                    readType = ReadType.AttName;
                                    // Dictionary.Add throws when the same attribute name appears
                                    // twice in one tag.
                                    Attributes.Add(readAttNameValue.Trim(), readAttValue.Replace("\"", ""));
                                    readAttNameValue = "";
                                    readAttValue = "";
                                }
                                else
                                {
                                    readAttValue += thisChar;
                                }
                            }
                            break;
                        case '=':
                            // Inside a value the sign is kept; elsewhere it starts the value.
                            if (readType == ReadType.AttValue)
                                readAttValue += thisChar;
                            else
                                readType = ReadType.AttValue;
                            break;
                        default:
                            
                            // Well keep reading then!
                            if (readType == ReadType.TagName) readTagNameValue += thisChar;
                            if (readType == ReadType.AttName) readAttNameValue += thisChar;
                            if (readType == ReadType.AttValue) readAttValue += thisChar;
                            break;
                    }
                }

                // With a trailing "/" and attributes, the slash is read after the last value and
                // never reaches the name.
                this.TagName = readTagNameValue;
            }


            // Any tag starting with ?, will be ignored.
            Ignore = TagName.StartsWith("?");
        }

        public override String ToString()
        {
            // Reports zero attributes when none were parsed and the dictionary is null.
            return String.Format("{0} - With {1} attribs", TagName, (Attributes != null ? Attributes.Count : 0));
        }
    }
}
