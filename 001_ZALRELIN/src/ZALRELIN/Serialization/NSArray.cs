using ZALRELIN;
using System.Collections;
using System.IO;
using System.Xml;

namespace ZALRELIN.Serialization
{
	/// <summary>
	/// Represents an array of a property list.
	/// </summary>
	public class NSArray : ArrayList
	{
		/// <summary>
		/// Initializes a new instance of the NSArray class that is empty and has the default initial capacity.
		/// </summary>
		public NSArray()
		{
		}

		/// <summary>
		/// Initializes a new instance of the NSArray class that contains elements copied from the
		/// specified collection and that has the same initial capacity as the number of elements copied.
		/// </summary>
		public NSArray(ICollection collection) : base(collection)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the NSArray
		/// </summary>
		public NSArray(params object[] values) : base(values)
		{
		}

		/// <summary>
		/// Initializes a new instance of the NSArray class from the array of a property list document.
		/// </summary>
		public NSArray(XmlDocument doc)
		{
			// Reads the first element child of a plist root. If it is an array, that array is
			// loaded.
			XmlElement node = doc.DocumentElement;
			if (node != null)
			{
				if (node.Name=="plist")
				{
                    foreach (XmlNode child in node.ChildNodes)
					{
						XmlElement element = child as XmlElement;
						if (element != null)
						{
							if (element.Name=="array")
							{
								LoadFromXml(element);
								return;
							}
						}
                        // Any other first child, including whitespace or a comment node, throws.
                        // Only a leading array element is accepted. A root other than plist leaves
                        // the array empty.
                        throw new InvalidDataException(child.Name);
					}
				}
			}
		}

		public NSArray(XmlElement Node)
		{
			LoadFromXml( Node);
		}

		private void LoadFromXml(XmlElement Node)
		{
			// Non-element children such as text or comments are ignored. Each element becomes one
			// item, in document order.
			foreach (XmlNode child in Node.ChildNodes)
			{
				if (child is XmlElement)
				{
					XmlElement node = child as XmlElement;
					Add(NSPropertyList.NodeToObject(node));
				}
			}
		}

		public void SaveToXml(XmlElement Node)
		{
			foreach (object item in this)
			{
				// ObjectToNode appends the node to Node, so the returned value is not needed.
				NSPropertyList.ObjectToNode(Node, item);
			}
		}

		public static NSArray FromFile(string fileName)
		{
			// The cast throws InvalidCastException when the document's content is not an array.
			return (NSArray)NSPropertyList.FromFile(fileName).ContentObject;
		}

		public static NSArray FromStream(Stream stream)
		{
			return (NSArray)NSPropertyList.FromStream(stream).ContentObject;
		}

		public static NSArray FromXml(string xml)
		{
			return (NSArray)NSPropertyList.FromXml(xml).ContentObject;
		}

		public void Save(string fileName)
		{
			new NSPropertyList(this).Save(fileName);
		}

		public void Save(Stream stream)
		{
			new NSPropertyList(this).Save(stream);
		}

		public byte[] GetXmlBytes()
		{
			return new NSPropertyList(this).GetXmlBytes();
		}

		/// <summary>
		/// Saves a document to an XML string.
		/// </summary>
		/// <returns>The saved XML string.</returns>
		public string SaveToXml(bool indent)
		{
			return new NSPropertyList(this).SaveToXml(indent);
		}

		public string SaveToXml()
		{
			return new NSPropertyList(this).SaveToXml();
		}

		public void SaveToXml(XmlDocument doc)
		{
			new NSPropertyList(this).SaveToXml(doc);
		}

		public override string ToString()
		{
			return new NSPropertyList(this).ToString();
		}

		/// <summary>
		/// Saves a document to an XML string.
		/// </summary>
		/// <returns>The saved XML document.</returns>
		public XmlDocument ToXml()
		{
			return new NSPropertyList(this).ToXml();
		}

	}
}
