/*
 * Stores settings in an XML file laid out like an INI file. The root IniConfig element holds one
 * element per section, and each section holds one element per key whose text is the value. The
 * document and the path are static, so every instance reads and writes the same in-memory tree,
 * the one loaded by the latest IniConfig(string) call. Reads go through getXmlNodeValue and fall
 * back to a default for missing or empty values; writes go through setXmlNodeValue, which creates
 * missing sections and keys on demand. Changes stay in memory until saveConfigFile writes the tree
 * back, and keys pass through KeyToName on the way in and are decoded on the way out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using ZALRELIN.Common;

namespace ZALRELIN.Configuration
{
    public class IniConfig
    {
        const int MaxValueSize = 16 * 1024;

        /// <summary>
        /// Shared by all instances and set by either constructor.
        /// </summary>
        static string fileName;
        static System.Xml.XmlDocument configXmlDocument;

        /// <summary>
        /// Only sets the path, to the executable's path with an .xml extension. It loads nothing,
        /// so reads and writes use whatever document an earlier IniConfig(string) loaded.
        /// </summary>
        public IniConfig()
        {
            InitDefConfigFile();
        }

        /// <summary>
        /// The document field is replaced before Load runs. If Load throws for a missing or
        /// malformed file, the shared document is left new and empty while the path keeps its
        /// earlier value.
        /// </summary>
        public IniConfig(string FileName)
        {
            configXmlDocument = new XmlDocument();
            configXmlDocument.Load(FileName);
            fileName = FileName;
        }



        /// <summary>
        /// Saves to the path set by the latest constructor call. After the parameterless
        /// constructor, that is the .xml file next to the executable, which need not be the file
        /// that was loaded.
        /// </summary>
        public static void saveConfigFile()
        {
            configXmlDocument.Save(fileName);
        }


        /// <summary>
        /// Rewrites the file as UTF-16 little-endian with a byte order mark when the reader detects
        /// a single-byte encoding, UTF-8 or the default encoding. Peek makes the reader look at the
        /// first bytes, so CurrentEncoding reflects any byte order mark. Files detected as UTF-16
        /// or UTF-32 are left untouched, and a missing file is ignored.
        /// </summary>
        public static void ConvertToUnicode(string fileName)
        {
            if (File.Exists(fileName))
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                {
                    // A file without a byte order mark is read in the system's ANSI code page.
                    StreamReader sr = new StreamReader(fs, Encoding.Default, true);
                    int i = sr.Peek();
                    Encoding encoding = sr.CurrentEncoding;

                    if (encoding.IsSingleByte || encoding == Encoding.UTF8 || encoding == Encoding.Default)
                    {
                        string fileAllText = sr.ReadToEnd();

                        // The whole text is already in memory, so the stream is rewound and
                        // truncated before writing, and no old bytes remain after the new end.
                        fs.Position = 0;
                        fs.SetLength(0);
                        StreamWriter sw = new StreamWriter(fs, new UnicodeEncoding(false, true));
                        sw.Write(fileAllText);
                        // Flush is needed because the writer is never disposed; closing the
                        // FileStream alone would lose the writer's buffered text.
                        sw.Flush();
                    }
                }
            }
        }

        public string FileName
        {
            get { return fileName; }
        }

        private void InitDefConfigFile()
        {
            fileName = Path.ChangeExtension(MyApp.ExecutablePath, ".xml");
        }

        /// <summary>
        /// Keys become element names. A key that is no valid name, or that decoding would change,
        /// is stored encoded as XmlConvert encodes names; names read back are decoded.
        /// </summary>
        internal static string KeyToName(string key)
        {
            try
            {
                // VerifyNCName throws XmlException for a string that cannot be an element name and
                // ArgumentNullException for null or empty input. A valid name can still fail the
                // comparison: "a_x0020_b" decodes to "a b", so it gets encoded. For example, "my
                // key" becomes "my_x0020_key", and "a_x0020_b" becomes "a_x005F_x0020_b", which
                // decodes back to the original key.
                if (XmlConvert.DecodeName(XmlConvert.VerifyNCName(key)) == key)
                    return key;
            }
            catch (XmlException)
            {
            }
            catch (ArgumentNullException)
            {
                // A null or empty key stays as it is, and its lookups fail as they did before.
                return key;
            }
            return XmlConvert.EncodeLocalName(key);
        }

        /// <summary>
        /// True when the section element sits directly under the root. A section that is not a
        /// valid XPath step makes SelectSingleNode throw, which the callers catch.
        /// </summary>
        private bool SectionIsExeit(string section)
        {
            string prase = "/IniConfig/" + section;
            XmlNode xmlNode = configXmlDocument.SelectSingleNode(prase);
            if (xmlNode != null)
                return true;
            return false;
        }

        /// <summary>
        /// Section and key are spliced into an XPath, so the section must be a valid element name;
        /// the key goes in as its element name. XPath errors are logged and read as empty.
        /// </summary>
        private string getXmlNodeValue(string section, string key)
        {
            string prase = "/IniConfig/" + section + "/" + KeyToName(key);

            string val = string.Empty;
            try
            {
                if (!SectionIsExeit(section))
                {
                    return val;
                }

                XmlNode xmlNode = configXmlDocument.SelectSingleNode(prase);
                if (xmlNode != null)
                    val = xmlNode.InnerText.ToString();
            }
            catch (Exception exception)
            {
                Console.Write(exception.Message + "--------prase erro \n");
                val = string.Empty;
            }
            return val;
        }

        /// <summary>
        /// A missing key and a key with empty text both come back as an empty string, so either one
        /// yields defaultValue.
        /// </summary>
        public string ReadValue(string section, string key, string defaultValue)
        {
            string strValue = getXmlNodeValue(section, key);
            if (strValue == string.Empty)
                return defaultValue;
            return strValue;
        }

        /// <summary>
        /// Accepts true or false in any letter case, then falls back to an integer, where any
        /// non-zero number means true: "1" and "-3" read as true, "0" as false. Text that is
        /// neither gives false rather than defaultValue, because the failed bool.TryParse has
        /// already set value to false.
        /// </summary>
        public bool ReadBool(string section, string key, bool defaultValue)
        {
            string str = getXmlNodeValue(section, key);
            if (str == string.Empty)
            {
                return defaultValue;
            }
            bool value;
            int number;
            if (!bool.TryParse(str, out value) && Int32.TryParse(str, out number))
            {
                value = number != 0;
            }
            return value;
        }

        /// <summary>
        /// A value that is not an integer reads as 0, not as defaultValue, because the failed
        /// TryParse overwrites the variable; "12" reads as 12 and "12.5" as 0.
        /// </summary>
        public int ReadInt(string section, string key, int defaultValue)
        {
            string str = getXmlNodeValue(section, key);
            if (str == string.Empty)
            {
                return defaultValue;
            }
            Int32.TryParse(str, out defaultValue);
            return defaultValue;
        }

        /// <summary>
        /// Tries the invariant culture first, so the "1.5" written by WriteFloat reads back on any
        /// machine, then tries the current culture. If both fail, the result is 0.
        /// </summary>
        public float ReadFloat(string section, string key, float defaultValue)
        {
            string str = getXmlNodeValue(section, key);
            if (str == string.Empty)
            {
                return defaultValue;
            }

            if (!float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out defaultValue))
            {
                float.TryParse(str, out defaultValue);
            }
            return defaultValue;
        }

        /// <summary>
        /// Tries the invariant culture first, which reads the "yyyy-MM-dd HH:mm:ss" text written by
        /// WriteDateTime, then the current culture. If both fail, the result is DateTime.MinValue.
        /// </summary>
        public DateTime ReadDateTime(string section, string key, DateTime defaultValue)
        {
            string str = getXmlNodeValue(section, key);
            if (str == string.Empty)
            {
                return defaultValue;
            }

            if (!DateTime.TryParse(str, CultureInfo.InvariantCulture, DateTimeStyles.None, out defaultValue))
            {
                DateTime.TryParse(str, out defaultValue);
            }
            return defaultValue;
        }

        /// <summary>
        /// The section text is used as an XPath relative to the root, and only the first match is
        /// read. Keys are decoded element names; a name that appears twice makes Add throw
        /// ArgumentException, which is swallowed, so the first value wins.
        /// </summary>
        public Dictionary<string, string> ReadSection(string section)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string serach = section;

            string rootPath = "/IniConfig";
            XmlNode root = configXmlDocument.SelectSingleNode(rootPath);

            XmlNodeList xmlNodeList = root.SelectNodes(serach);

            if (xmlNodeList.Count < 1)
                return dic;
            var xmlDic = xmlNodeList[0];

            foreach (XmlNode childNode in xmlDic.ChildNodes)
            {
                try
                {
                    dic.Add(XmlConvert.DecodeName(childNode.Name), childNode.InnerText);
                }
                catch (ArgumentException)
                { }
            }

            return dic;
        }

        /// <summary>
        /// Walks the section the same way with the value as the key and the decoded name as the
        /// value; keys that share a value keep only the first name.
        /// </summary>
        public Dictionary<string, string> ReadSectionFlipNameValue(string section)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string serach = section;

            string rootPath = "/IniConfig";
            XmlNode root = configXmlDocument.SelectSingleNode(rootPath);

            XmlNodeList xmlNodeList = root.SelectNodes(serach);

            if (xmlNodeList.Count < 1)
                return dic;
            var xmlDic = xmlNodeList[0];

            foreach (XmlNode childNode in xmlDic.ChildNodes)
            {
                try
                {
                    dic.Add(childNode.InnerText, XmlConvert.DecodeName(childNode.Name));
                }
                catch (ArgumentException)
                { }
            }
            return dic;
        }

        public string[] ReadSectionNames(string section)
        {
            List<string> lst = new List<string>();
            string serach = section;

            string rootPath = "/IniConfig";
            XmlNode root = configXmlDocument.SelectSingleNode(rootPath);

            XmlNodeList xmlNodeList = root.SelectNodes(serach);

            if (xmlNodeList.Count < 1)
                return lst.ToArray();

            // The key names of the first matching section, as ReadSection reads them.
            foreach (XmlNode node in xmlNodeList[0].ChildNodes)
            {
                lst.Add(XmlConvert.DecodeName(node.Name));
            }

            return lst.ToArray();
        }

        /// <summary>
        /// Returns the text of each key in the first matching section, in document order.
        /// </summary>
        public string[] ReadSectionValues(string section)
        {
            List<string> lst = new List<string>();
            string serach = section;

            string rootPath = "/IniConfig";
            XmlNode root = configXmlDocument.SelectSingleNode(rootPath);

            XmlNodeList xmlNodeList = root.SelectNodes(serach);

            if (xmlNodeList.Count < 1)
                return lst.ToArray();

            foreach (XmlNode node in xmlNodeList[0].ChildNodes)
            {
                lst.Add(node.InnerText);
            }

            return lst.ToArray();
        }



        /// <summary>
        /// When the key is missing, WriteSection(section, key) adds it, creating the section if
        /// needed, and the path is evaluated again. KeyToName is applied there to the same raw key,
        /// so the created element matches the path built here.
        /// </summary>
        private void setXmlNodeValue(string section, string key, string value)
        {
            string prase = "/IniConfig/" + section + "/" + KeyToName(key);
            try
            {
                XmlNode xmlNode = configXmlDocument.SelectSingleNode(prase);
                if (xmlNode == null)
                {
                    WriteSection(section, key);
                    xmlNode = configXmlDocument.SelectSingleNode(prase);
                    if (xmlNode == null)
                    {
                        Console.Write("-------Config save value {0},{1} error", value, key);
                        return;
                    }
                }
                xmlNode.InnerText = value;

            }
            catch (Exception exception)
            {
                Console.Write(exception.Message + "-----prase erro \n");
            }
        }

        public void WriteValue(string section, string key, string value)
        {
            setXmlNodeValue(section, key, value);
        }

        /// <summary>
        /// Stores "True" or "False", which ReadBool parses back.
        /// </summary>
        public void WriteBool(string section, string key, bool value)
        {
            setXmlNodeValue(section, key, value.ToString());
        }

        public void WriteInt(string section, string key, int value)
        {
            setXmlNodeValue(section, key, value.ToString());
        }

        /// <summary>
        /// Writes the fixed invariant format that ReadDateTime tries first. Fractions of a second
        /// and the DateTime kind are not stored.
        /// </summary>
        public void WriteDateTime(string section, string key, DateTime value)
        {
            setXmlNodeValue(section, key, value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the invariant form, so the decimal separator is a point whatever the machine's
        /// culture, matching ReadFloat's first attempt.
        /// </summary>
        public void WriteFloat(string section, string key, float value)
        {
            setXmlNodeValue(section, key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Appends the key element without checking for one. setXmlNodeValue calls this only for a
        /// missing key, but a direct call for an existing key adds a second element with that name,
        /// and reads see only the first one. Exceptions, including an invalid section name thrown
        /// from WriteSection(section), are logged and swallowed.
        /// </summary>
        public void WriteSection(string section, string sectionValue)
        {
            string prase = "/IniConfig/" + section;
            try
            {
                XmlNode xmlNode = configXmlDocument.SelectSingleNode(prase);
                if (xmlNode == null)
                {
                    WriteSection(section);
                    xmlNode = configXmlDocument.SelectSingleNode(prase);
                }
                XmlNode newNode = configXmlDocument.CreateNode(XmlNodeType.Element, KeyToName(sectionValue), null);
                xmlNode.AppendChild(newNode);
            }
            catch (Exception exception)
            {
                Console.Write(exception.Message + "---- Config Create node erro  \n");
            }
        }

        /// <summary>
        /// Appends a new section without checking for an existing one. A name that is not a valid
        /// element name makes CreateElement throw XmlException to the caller.
        /// </summary>
        public void WriteSection(string section)
        {
            string serach = "/IniConfig";
            XmlNode node = configXmlDocument.SelectSingleNode(serach);

            XmlElement sectionHeader = configXmlDocument.CreateElement(section);
            node.AppendChild(sectionHeader);
        }

        /// <summary>
        /// Replaces a section: every matching section element is removed, one empty element is
        /// created, and each item is written through WriteValue. An empty dictionary leaves an
        /// empty section.
        /// </summary>
        public void WriteSectionItems(string section, Dictionary<string, string> items)
        {
            string serach = "/IniConfig";
            XmlNode root = configXmlDocument.SelectSingleNode(serach);
            string removeNodePath = section;
            XmlNodeList removeList = root.SelectNodes(removeNodePath);
            foreach (XmlNode xmlNode in removeList)
            {
                root.RemoveChild(xmlNode);
            }
            WriteSection(section);
            foreach (var item in items)
            {
                WriteValue(section, item.Key, item.Value);
            }
        }

        /// <summary>
        /// Removes every root child that matches the section path, not only the first one.
        /// </summary>
        public void DeleteSection(string section)
        {
            string serch = section;

            string rootPath = "/IniConfig";
            XmlNode root = configXmlDocument.SelectSingleNode(rootPath);

            XmlNodeList xmlNodeList = root.SelectNodes(serch);

            foreach (XmlNode node in xmlNodeList)
            {
                XmlNode removeNode = root.RemoveChild(node);
            }
        }

        /// <summary>
        /// Removes the key from every matching section; a key that is not present removes nothing.
        /// </summary>
        public void DeleteKey(string Section, string Key)
        {
            string serch = Section + "/" + KeyToName(Key);

            string rootPath = "/IniConfig";
            XmlNode root = configXmlDocument.SelectSingleNode(rootPath);

            XmlNodeList xmlNodeList = root.SelectNodes(serch);

            foreach (XmlNode node in xmlNodeList)
            {
                XmlNode parent = node.ParentNode;
                parent.RemoveChild(node);
            }
        }
    }
}
