/*
 * Covers the XmlUtils helpers for attributes, child elements, node import and number parsing, and
 * the XML that WSDataUnit writes for a telemetry message. The expectations show that XmlUtils name
 * lookups ignore case.
 */
using System.Xml;
using Syromex.WSDATA;
using Xunit;
using ZALRELIN.Serialization;

namespace ZALRELIN.Tests
{
    public class XmlTests
    {
        [Fact]
        public void XmlHelpers()
        {
            var doc = new XmlDocument();
            XmlElement root = XmlUtils.AddChildElement(doc, "Root");
            root.SetAttribute("Name", "n1");
            // Attribute lookup ignores case. With several names it tries each in turn, and it
            // gives null when none is found.
            Assert.Equal("n1", XmlUtils.GetXmlNodeAttribute(root, "NAME"));
            Assert.Equal("n1", XmlUtils.GetXmlNodeAttribute(root, "missing", "name"));
            Assert.Null(XmlUtils.GetXmlNodeAttribute(root, "missing"));
            XmlUtils.SetChildNodeInnerText(root, "Child", "v1");
            // The second call differs only in case, so it updates the existing child instead of
            // adding another.
            XmlUtils.SetChildNodeInnerText(root, "child", "v2");
            Assert.Equal(1, root.ChildNodes.Count);
            Assert.Equal("v2", XmlUtils.GetChildNodeInnerText(root, "CHILD"));
            // A missing child reads as "" rather than null.
            Assert.Equal("", XmlUtils.GetChildNodeInnerText(root, "none"));
            // CheckAddChildElement returns an existing child instead of creating one.
            Assert.Same(root.FirstChild, XmlUtils.CheckAddChildElement(root, "child"));

            var other = new XmlDocument();
            other.LoadXml("<a x='1'><b>t</b><!--c--></a>");
            // The import renames the root to "z" and keeps its attributes. Child elements and
            // comments are copied only when the last argument is true.
            var copy = (XmlElement)XmlUtils.XmlImportNode(doc, other.DocumentElement, "", "z", "", true);
            Assert.Equal("<z x=\"1\"><b>t</b><!--c--></z>", copy.OuterXml);
            Assert.Equal("<z x=\"1\" />", XmlUtils.XmlImportNode(doc, other.DocumentElement, "", "z", "", false).OuterXml);
        }

        [Fact]
        public void NumbersFromText()
        {
            // StrToIntDef accepts "0x" and "$" hex prefixes and surrounding spaces, and returns
            // the default for text it cannot parse, including a bad hex body.
            Assert.Equal(255, XmlUtils.StrToIntDef("0xff", 7));
            Assert.Equal(255, XmlUtils.StrToIntDef("$FF", 7));
            Assert.Equal(-12, XmlUtils.StrToIntDef(" -12 ", 7));
            Assert.Equal(7, XmlUtils.StrToIntDef("x", 7));
            Assert.Equal(7, XmlUtils.StrToIntDef("0xZZ", 7));
            Assert.True(XmlUtils.SameText("Ab", "aB"));
        }

        [Fact]
        public void TelemetryMessageEscapesOnce()
        {
            var unit = new WSDataUnit("message");
            // GetContent must escape & < > in text exactly once, and parsing the result must give
            // the original text back.
            unit.Append("text", "a&b<c>");
            WSDataObject device = unit.CreateObject("device");
            // A double quote in element text is written unescaped.
            device.Append("name", "x\"y");
            unit.Append(device);
            // One day and 30 seconds past the Unix epoch gives 86400 + 30 = 86430, written as
            // <time> followed by a <zone> element.
            unit.Append("at", new System.DateTime(1970, 1, 2, 0, 0, 30));
            string xml = unit.GetContent();
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?><message>", xml);
            Assert.Contains("<text>a&amp;b&lt;c&gt;</text>", xml);
            Assert.Contains("<device><name>x\"y</name></device>", xml);
            Assert.Contains("<at><time>86430</time><zone>", xml);
            var parsed = new XmlDocument();
            parsed.LoadXml(xml);
            Assert.Equal("a&b<c>", parsed.DocumentElement["text"].InnerText);
            // Appending with an empty name returns null instead of adding an element.
            Assert.Null(unit.Append("", "v"));
        }
    }
}
