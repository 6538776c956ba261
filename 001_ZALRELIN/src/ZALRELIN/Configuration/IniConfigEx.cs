/*
 * Reads settings from an XML file laid out like an INI file, with a root IniConfig element whose
 * child elements are sections and whose grandchildren are keys holding text values. Loading a file
 * through the constructor sets a document and file name held in static fields, so every instance,
 * including one built without a file name, reads whichever document was loaded last. The typed
 * readers share one XPath lookup that turns a missing key, empty text or a lookup error into an
 * empty string. The section readers return the first matching section's children as a dictionary,
 * names or values.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Text;
namespace ZALRELIN.Configuration
{
    public class IniConfigEx
    {
        private const Int32 MaxValueSize = 16 * 1024; // 16k
        static String fileNameEx;
        static XmlDocument configXmlDocumentEx;
        public IniConfigEx()
        {
        }
        public IniConfigEx(String FileName)
        {
            configXmlDocumentEx = new XmlDocument();
            configXmlDocumentEx.XmlResolver = null;
            // If Load throws on a missing or malformed file, the shared document has already been
            // replaced by the new empty one, while the file name keeps its old value.
            configXmlDocumentEx.Load(FileName);
            fileNameEx = FileName;
        }
        /// <summary>
        /// Rewrites an existing file in place as UTF-16 little-endian when it is detected as
        /// single-byte, UTF-8 or the default encoding; a file with a UTF-16 or UTF-32 byte order
        /// mark is left as it is, and a missing file is ignored.
        /// </summary>
        public static void ConvertToUnicode(String fileName)
        {
            if (File.Exists(fileName))
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                {
                    // A file without a byte order mark is read in the system's ANSI code page.
                    StreamReader sr = new StreamReader(fs, Encoding.Default, true);
                    // Peek makes the reader take in the first bytes, so CurrentEncoding below
                    // reflects any byte order mark instead of the encoding passed in.
                    int c = sr.Peek();
                    Encoding e = sr.CurrentEncoding;
                    if (e.IsSingleByte
                        || e == Encoding.UTF8
                        || e == Encoding.Default)
                    {
                        string content = sr.ReadToEnd();
                        // The whole content is already in memory, so the file can be emptied and
                        // rewritten from the start with nothing of the old bytes left behind.
                        fs.Position = 0;
                        fs.SetLength(0);
                        StreamWriter sw = new StreamWriter(fs, Encoding.Unicode);
                        sw.Write(content);
                        // Without this Flush the writer's buffered text would not reach the file
                        // before the using block closes the stream.
                        sw.Flush();
                    }
                }
            }
        }
        public String FileNameEx
        {
            get
            {
                return fileNameEx;
            }
        }
        private bool SectionIsExeit(string section)
        {
            string filter = "/IniConfig/" + section;
            XmlNode node = configXmlDocumentEx.SelectSingleNode(filter);
            if (node != null)
            {
                return true;
            }
            return false;
        }
        private String getXmlNodeValue(string section, string key)
        {
            // Key names pass through IniConfig.KeyToName before the lookup, while section names go
            // into the path exactly as given.
            string path = "/IniConfig/" + section + "/" + IniConfig.KeyToName(key);
            string return_Val = string.Empty;
            try
            {
                if (!SectionIsExeit(section))
                {
                    return return_Val;
                }
                XmlNode xn = configXmlDocumentEx.SelectSingleNode(path);
                if (xn != null)
                {
                    return_Val = xn.InnerText.ToString();
                }
            }
            catch (System.Exception ex)
            {
                // A section or key that does not form a valid XPath throws here; the caller then
                // gets an empty string, the same as for a missing key.
                System.Console.Write(ex.Message + "--------prase erro \n");
                return_Val = string.Empty;
            }
            return return_Val;
        }

        public String ReadValue(String section, String key, String defaultValue)
        {
            String Value = getXmlNodeValue(section, key);
            // Empty text counts as missing, so a key present with no value also yields the
            // default.
            if (Value == string.Empty)
                return defaultValue;
            return Value;
        }
        public bool ReadBool(String section, String key, bool defaultValue)
        {
            String Value = getXmlNodeValue(section, key);
            if (Value == string.Empty)
                return defaultValue;
            // True or false in any letter case is taken first; otherwise an integer counts as true
            // unless zero, so "1" or "-3" give true, "0" gives false and "yes" gives the default.
            bool v = defaultValue;
            if (!bool.TryParse(Value, out v))
            {
                v = defaultValue;
                int number;
                if (int.TryParse(Value, out number))
                {
                    v = number != 0;
                }
            }
            return v;
        }
        public Int32 ReadInt(String section, String key, int defaultValue)
        {
            String Value = getXmlNodeValue(section, key);
            if (Value == string.Empty)
                return defaultValue;
            // TryParse overwrites defaultValue even when it fails, setting it to 0, so "abc"
            // returns 0 while a missing key returns the default; "42" returns 42.
            bool r = Int32.TryParse(Value, out defaultValue);
            return defaultValue;
        }

        public Dictionary<String, String> ReadSection(String section)
        {
            Dictionary<String, String> allValue = new Dictionary<String, String>();
            string sectionStr = section;
            String filter = "/IniConfig";
            // Needs an IniConfig root element; without one xn is null and the next call throws
            // NullReferenceException.
            XmlNode xn = configXmlDocumentEx.SelectSingleNode(filter);
            // A path relative to the root element, so it matches the section elements.
            XmlNodeList xml = xn.SelectNodes(sectionStr);
            if (xml.Count < 1)
            {
                return allValue;
            }
            // Only the first section with this name is read, and every child node is taken, so a
            // comment inside the section would appear under the name #comment.
            foreach (XmlNode xenode in xml[0].ChildNodes)
            {
                try
                {
                    // DecodeName reverses XmlConvert name escaping so keys can hold characters not
                    // allowed in element names; a repeated key makes Add throw, which is
                    // swallowed, so the first occurrence wins.
                    allValue.Add(XmlConvert.DecodeName(xenode.Name), xenode.InnerText);
                }
                catch (System.ArgumentException)
                {
                }
            }
            return allValue;
        }

        public Dictionary<String, String> ReadSectionFlipNameValue(String section)
        {
            Dictionary<String, String> allValue = new Dictionary<String, String>();
            string sectionStr = section;
            String filter = "/IniConfig";
            XmlNode xn = configXmlDocumentEx.SelectSingleNode(filter);
            XmlNodeList xml = xn.SelectNodes(sectionStr);
            if (xml.Count < 1)
            {
                return allValue;
            }
            foreach (XmlNode xenode in xml[0].ChildNodes)
            {
                try
                {
                    // Maps each value to its key name; when two keys share a value, only the first
                    // key is kept.
                    allValue.Add(xenode.InnerText, XmlConvert.DecodeName(xenode.Name));
                }
                catch (System.ArgumentException)
                {
                }
            }
            return allValue;
        }

        public String[] ReadSectionNames(String section)
        {
            List<String> allNames = new List<String>();
            string sectionStr = section;
            String filter = "/IniConfig";
            XmlNode xn = configXmlDocumentEx.SelectSingleNode(filter);
            XmlNodeList xml = xn.SelectNodes(sectionStr);
            if (xml.Count < 1)
            {
                return allNames.ToArray();
            }
            // The key names of the first matching section, as ReadSection reads them.
            foreach (XmlNode xenode in xml[0].ChildNodes)
            {
                allNames.Add(XmlConvert.DecodeName(xenode.Name));
            }
            return allNames.ToArray();
        }

        public String[] ReadSectionValues(String section)
        {
            List<String> allValues = new List<String>();
            string sectionStr = section;
            String filter = "/IniConfig";
            XmlNode xn = configXmlDocumentEx.SelectSingleNode(filter);
            XmlNodeList xml = xn.SelectNodes(sectionStr);
            if (xml.Count < 1)
            {
                return allValues.ToArray();
            }
            foreach (XmlNode xenode in xml[0].ChildNodes)
            {
                // Values come in document order, matching the order of the names that
                // ReadSectionNames returns.
                allValues.Add(xenode.InnerText);
            }
            return allValues.ToArray();
        }
    }
}
