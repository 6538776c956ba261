/*
 * Builds an XML message in memory and turns it into a string. WSDataUnit owns one XmlDocument with
 * a declaration and a single root element. Every WSDataObject it hands out shares that document
 * and wraps one element of it, so objects can be nested through Append before they are attached
 * under the root. Elements from CreateObject and CreateObjectArray stay detached until they are
 * passed to an Append, and GetContent serializes whatever is attached when it is called.
 * replaceSpecialChar is a standalone escaping helper for text built outside this tree.
 */
using System;
using System.Xml;

namespace Syromex.WSDATA
{
    public class WsXMLHandler
    {
        public WsXMLHandler()
        {
        }

        /// <summary>
        /// Replaces the five XML special characters with entity references. "&amp;" must be
        /// replaced first; done later, it would also turn the "&amp;" of each "&amp;lt;" just
        /// produced into "&amp;amp;lt;". Example: a&lt;b&amp;c becomes a&amp;lt;b&amp;amp;c.
        /// </summary>
        public static string replaceSpecialChar(string strSource)
        {
            string str = strSource;
            str = str.Replace("&", "&amp;");
            str = str.Replace("<", "&lt;");
            str = str.Replace(">", "&gt;");
            str = str.Replace("'", "&apos;");
            str = str.Replace("\"", "&quot;");
            return str;
        }

    }



    /// <summary>
    /// Holds one element together with the document that owns it. Both fields must be set, as
    /// WSDataUnit does, or every Append returns null or does nothing.
    /// </summary>
    public class WSDataObject
    {
        public XmlDocument doc;
        public XmlElement nodeRoot;

        public WSDataObject()
        {

        }
        /// <summary>
        /// Adds a child element holding the text and returns a handle on it, so calls can be
        /// chained to build deeper levels. An empty name returns null, while a null name throws.
        /// </summary>
        public WSDataObject Append(String nodeName, String nodeValue)
        {
            if ((doc == null || nodeRoot == null) || nodeName.Length == 0)
            {
                return null;
            }

            WSDataObject objNode = new WSDataObject();
            objNode.doc = doc;
            objNode.nodeRoot = doc.CreateElement(nodeName);
            // InnerText is escaped by XmlDocument when written out, so the value goes in as it is.
            objNode.nodeRoot.InnerText = nodeValue;

            nodeRoot.AppendChild(objNode.nodeRoot);

            return objNode;
        }
        /// <summary>
        /// Writes the moment as a nodeName element holding a time child and a zone child. The time
        /// is whole seconds since 1970-01-01 with the fraction floored, taken from dTime as given
        /// without converting it to UTC; 1970-01-02 00:00:30 gives 86430. The zone is the hour
        /// offset produced by the "z" format, such as +8 or -5.
        /// </summary>
        public void Append(String nodeName, DateTime dTime)
        {
            if ((doc == null || nodeRoot == null) || nodeName.Length == 0)
            {
                return;
            }

            XmlElement xmlRoot = doc.CreateElement(nodeName);
            TimeSpan ts = dTime - new DateTime(1970, 1, 1, 0, 0, 0);
            String sTimeStamp = Convert.ToString(Math.Floor(ts.TotalSeconds));
            XmlElement stamp = doc.CreateElement("time");
            stamp.InnerText = sTimeStamp;
            xmlRoot.AppendChild(stamp);

            XmlElement zone = doc.CreateElement("zone");
            zone.InnerText = dTime.ToString("%z");
            xmlRoot.AppendChild(zone);

            nodeRoot.AppendChild(xmlRoot);
        }

        /// <summary>
        /// The handle must come from the same document, through CreateObject or CreateObjectArray;
        /// an element from another XmlDocument makes AppendChild throw ArgumentException. Returns
        /// the same handle it was given.
        /// </summary>
        public WSDataObject Append(WSDataObject nodeObject)
        {
            if (doc == null || nodeRoot == null || nodeObject == null) return null;

            nodeRoot.AppendChild(nodeObject.nodeRoot);
            return nodeObject;
        }


    }

    /// <summary>
    /// Owns the document; the root element takes the name passed to the constructor.
    /// </summary>
    public class WSDataUnit
    {
        XmlElement nodeRoot;
        XmlDocument doc = new XmlDocument();

        public WSDataUnit(String messageNode)
        {
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(xmldecl);

            nodeRoot = doc.CreateElement(messageNode);
            doc.AppendChild(nodeRoot);
        }

        /// <summary>
        /// Makes a detached element, which appears in GetContent only after an Append attaches it
        /// somewhere in the tree.
        /// </summary>
        public WSDataObject CreateObject(String nodeName)
        {
            if (nodeName.Length == 0)
            {
                return null;
            }

            WSDataObject objNode = new WSDataObject();
            objNode.doc = doc;
            objNode.nodeRoot = doc.CreateElement(nodeName);

            return objNode;
        }

        /// <summary>
        /// Same as CreateObject with the fixed name "item", for repeated entries of a list.
        /// </summary>
        public WSDataObject CreateObjectArray()
        {
            WSDataObject objNode = new WSDataObject();
            objNode.doc = doc;
            objNode.nodeRoot = doc.CreateElement("item");

            return objNode;
        }

        /// <summary>
        /// Works like WSDataObject.Append, but adds the element directly under the root.
        /// </summary>
        public WSDataObject Append(String nodeName, String nodeValue)
        {
            if (nodeName.Length == 0)
            {
                return null;
            }
            WSDataObject objNode = new WSDataObject();
            objNode.doc = doc;
            objNode.nodeRoot = doc.CreateElement(nodeName);
            objNode.nodeRoot.InnerText = nodeValue;
            nodeRoot.AppendChild(objNode.nodeRoot);

            return objNode;

        }

        public void Append(String nodeName, DateTime dTime)
        {
            if ((doc == null || nodeRoot == null) || nodeName.Length == 0)
            {
                return;
            }

            XmlElement xmlRoot = doc.CreateElement(nodeName);
            TimeSpan ts = dTime - new DateTime(1970, 1, 1, 0, 0, 0);
            String sTimeStamp = Convert.ToString(Math.Floor(ts.TotalSeconds));
            XmlElement stamp = doc.CreateElement("time");
            stamp.InnerText = sTimeStamp;
            xmlRoot.AppendChild(stamp);

            XmlElement zone = doc.CreateElement("zone");
            zone.InnerText = dTime.ToString("%z");
            xmlRoot.AppendChild(zone);

            nodeRoot.AppendChild(xmlRoot);
        }

        public WSDataObject Append(WSDataObject nodeObject)
        {
            if (nodeObject == null)
            {
                return null;
            }

            nodeRoot.AppendChild(nodeObject.nodeRoot);
            return nodeObject;
        }

        /// <summary>
        /// Returns the InnerXml of the whole document, so the XML declaration comes first, followed
        /// by the root element without indentation.
        /// </summary>
        public String GetContent()
        {
            return (doc.InnerXml);
        }
    }
}
