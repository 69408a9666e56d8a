/*
 * Holds a text string and an optional tag, both serialised by the content pipeline, and can give
 * the text back as a byte stream or parsed as an XML document.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace Obvofen.Core
{
	//	Used by .Core content processors to load text.
	public sealed class TextContent
	{
	    [ContentSerializer]
		public string Text { get; set; }
		
	    [ContentSerializer]
		public Object Tag { get; set; }

        public TextContent()
        {
            this.Text = string.Empty;
            this.Tag = null;
        }

		public TextContent(string text)
		{
			this.Text = text;
			this.Tag = null;
		}
		
		public TextContent(string text, object tag)
		{
			this.Text = text;
			this.Tag = tag;
		}

		public System.IO.MemoryStream GetStream()
		{
		    // Encoding.Unicode gives UTF-16 little-endian bytes, and GetBytes adds no byte-order
		    // mark.
		    return new System.IO.MemoryStream(System.Text.Encoding.Unicode.GetBytes(this.Text));
		}
				
		/// <summary>
		/// Each call encodes and parses the text again through GetStream.
		/// </summary>
		public SyneRix.XmlDocument GetXmlDocument()
		{
			return SyneRix.XmlDocument.FromStream(GetStream());
		}
	}
}
