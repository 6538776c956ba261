using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace ZALRELIN.Serialization
{
	/// <summary>
	/// Represents an XML property-list document: a plist root element holding one value.
	/// </summary>
	public class NSPropertyList
	{
		private readonly object contentObject;

		/// <summary>
		/// Initializes a new instance of the NSPropertyList class holding the given value.
		/// </summary>
		public NSPropertyList(object contentObject)
		{
			this.contentObject = contentObject;
		}

		/// <summary>
		/// The value the plist root holds: an NSDictionary, an NSArray or a single value.
		/// </summary>
		public object ContentObject
		{
			get { return contentObject; }
		}

		public static NSPropertyList FromFile(string fileName)
		{
			XmlDocument doc = NewDocument();
			doc.Load(fileName);
			return FromDocument(doc);
		}

		public static NSPropertyList FromStream(Stream stream)
		{
			XmlDocument doc = NewDocument();
			doc.Load(stream);
			return FromDocument(doc);
		}

		public static NSPropertyList FromXml(string xml)
		{
			XmlDocument doc = NewDocument();
			doc.LoadXml(xml);
			return FromDocument(doc);
		}

		/// <summary>
		/// With no resolver, the DOCTYPE that property lists carry is not fetched while loading.
		/// </summary>
		private static XmlDocument NewDocument()
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			// A string of spaces only is a value too.
			doc.PreserveWhitespace = true;
			return doc;
		}

		/// <summary>
		/// The first element under the plist root is the content; a plist with none holds null.
		/// </summary>
		private static NSPropertyList FromDocument(XmlDocument doc)
		{
			XmlElement root = doc.DocumentElement;
			if (root.Name != "plist")
			{
				throw new InvalidDataException(root.Name);
			}
			foreach (XmlNode child in root.ChildNodes)
			{
				XmlElement element = child as XmlElement;
				if (element != null)
				{
					return new NSPropertyList(NodeToObject(element));
				}
			}
			return new NSPropertyList(null);
		}

		/// <summary>
		/// Turns one value element into its CLR value: dict to NSDictionary, array to NSArray,
		/// integer to int (long, or ulong above long's range, when it does not fit), real to double, true/false to bool, date to
		/// a local DateTime, data to byte[] and string to string.
		/// </summary>
		public static object NodeToObject(XmlElement node)
		{
			string text = node.InnerText;
			switch (node.Name)
			{
				case "dict":
					NSDictionary dict = new NSDictionary();
					string key = null;
					foreach (XmlNode child in node.ChildNodes)
					{
						XmlElement element = child as XmlElement;
						if (element == null)
							continue;
						if (element.Name == "key")
						{
							key = element.InnerText;
						}
						else
						{
							dict[key] = NodeToObject(element);
						}
					}
					return dict;
				case "array":
					return new NSArray(node);
				case "string":
					return text;
				case "integer":
					long number;
					if (!long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
						return ulong.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
					if (number >= int.MinValue && number <= int.MaxValue)
						return (int)number;
					return number;
				case "real":
					return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
				case "true":
					return true;
				case "false":
					return false;
				case "date":
					return DateTimeUtils.DateTimeFromString(text, DateTime.MinValue);
				case "data":
					return Convert.FromBase64String(text);
				default:
					throw new InvalidDataException(node.Name);
			}
		}

		/// <summary>
		/// Appends the element for a value to parent and returns it. Any other IEnumerable than a
		/// dictionary is written as an array; a value of no property-list kind throws.
		/// </summary>
		public static XmlElement ObjectToNode(XmlElement parent, object obj)
		{
			XmlDocument doc = parent.OwnerDocument;
			XmlElement node;
			switch (Convert.GetTypeCode(obj))
			{
				case TypeCode.String:
				case TypeCode.Char:
					node = doc.CreateElement("string");
					node.InnerText = obj.ToString();
					break;
				case TypeCode.Boolean:
					node = doc.CreateElement((bool)obj ? "true" : "false");
					break;
				case TypeCode.DateTime:
					node = doc.CreateElement("date");
					node.InnerText = ((DateTime)obj).ToWasString();
					break;
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
					node = doc.CreateElement("integer");
					node.InnerText = Convert.ToString(obj, CultureInfo.InvariantCulture);
					break;
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					node = doc.CreateElement("real");
					node.InnerText = Convert.ToDouble(obj, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
					break;
				default:
					if (obj is byte[])
					{
						node = doc.CreateElement("data");
						node.InnerText = Convert.ToBase64String((byte[])obj);
					}
					else if (obj is NSDictionary)
					{
						node = doc.CreateElement("dict");
						foreach (var item in (NSDictionary)obj)
						{
							XmlElement key = doc.CreateElement("key");
							key.InnerText = item.Key;
							node.AppendChild(key);
							ObjectToNode(node, item.Value);
						}
					}
					else if (obj is IEnumerable)
					{
						node = doc.CreateElement("array");
						foreach (object item in (IEnumerable)obj)
						{
							ObjectToNode(node, item);
						}
					}
					else
					{
						throw new InvalidDataException(obj == null ? "null" : obj.GetType().FullName);
					}
					break;
			}
			parent.AppendChild(node);
			return node;
		}

		public void Save(string fileName)
		{
			using (XmlWriter writer = XmlWriter.Create(fileName, WriterSettings(true)))
			{
				ToXml().Save(writer);
			}
		}

		public void Save(Stream stream)
		{
			using (XmlWriter writer = XmlWriter.Create(stream, WriterSettings(true)))
			{
				ToXml().Save(writer);
			}
		}

		/// <summary>
		/// An XmlWriter indents without putting whitespace into an empty element, which the reader would keep as its value.
		/// </summary>
		private static XmlWriterSettings WriterSettings(bool indent)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = indent;
			return settings;
		}

		/// <summary>
		/// The document as UTF-8 bytes.
		/// </summary>
		public byte[] GetXmlBytes()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				Save(stream);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Saves the document to an XML string, indented or on one line.
		/// </summary>
		public string SaveToXml(bool indent)
		{
			StringBuilder xml = new StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(xml, WriterSettings(indent)))
			{
				ToXml().Save(writer);
			}
			return xml.ToString();
		}

		public string SaveToXml()
		{
			return SaveToXml(true);
		}

		/// <summary>
		/// Replaces the content of doc with this property list.
		/// </summary>
		public void SaveToXml(XmlDocument doc)
		{
			doc.RemoveAll();
			doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
			XmlElement root = doc.CreateElement("plist");
			root.SetAttribute("version", "1.0");
			doc.AppendChild(root);
			ObjectToNode(root, contentObject);
		}

		public XmlDocument ToXml()
		{
			XmlDocument doc = new XmlDocument();
			SaveToXml(doc);
			return doc;
		}

		public override string ToString()
		{
			return SaveToXml();
		}
	}
}
