/*
 * Tests the SyneRix XML reader. Indexers on the document and on nodes pick child elements by name.
 * Attributes returns values, or a given default through TryGetValue. Typed attribute reads parse
 * point decimals under any culture.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using SyneRix;
using Xunit;

namespace Obvofen.Tests
{
    public class SyneRixTests
    {
        [Fact]
        public void ReadsNestedElementsAttributesAndText()
        {
            var doc = XmlDocument.FromSourceCode(
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                "<level name=\"First\">\n" +
                "  <head><author>Someone</author></head>\n" +
                "  <entities>\n" +
                "    <key meshtag=\"key1\" door=\"Door.A\" color=\"FF0000\"/>\n" +
                "    <enemy type=\"DuTank\" position=\"1,2\"/>\n" +
                "  </entities>\n" +
                "</level>");

            Assert.Equal("level", doc.RootNode.Name);
            Assert.Equal("First", doc.RootNode.Attributes["name"].Value);
            Assert.Equal("Someone", doc["head"]["author"].InnerText);
            var children = doc["entities"].Children;
            Assert.Equal(new[] { "key", "enemy" }, children.Select(c => c.Name));
            Assert.Equal("Door.A", doc["entities"]["key"].Attributes["door"].Value);
            // The enemy has no constraint attribute, so the given default 0,0 comes back.
            Assert.Equal("0,0", doc["entities"]["enemy"].Attributes.TryGetValue("constraint", "0,0"));
            Assert.True(children.Has("enemy"));
        }

        [Fact]
        public void AttributeValuesKeepEqualsSignsAndReadPointDecimalsWhateverTheCulture() => TalreNoTests.InCommaCulture(() =>
        {
            // Run under de-DE, where a comma is the decimal sign; 1.5,2 must still read as X 1.5
            // and Y 2, the comma only splitting components.
            var doc = XmlDocument.FromSourceCode("<level><link href=\"page?id=2\"/><fpoint position=\"1.5,2\" radius=\"0.5\"/></level>");

            Assert.Equal("page?id=2", doc["link"].Attributes["href"].Value);
            Assert.Equal(new Vector2(1.5f, 2), doc["fpoint"].GetAttribute<Vector2>("position"));
            Assert.Equal(0.5f, doc["fpoint"].GetAttribute<float>("radius"));
        });
    }
}
