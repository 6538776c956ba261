/*
 * Helpers for reading and editing XML DOM nodes, with name lookups that ignore case. SameText is
 * the shared comparison behind the attribute and child lookups. CheckAddChildElement and
 * SetChildNodeInnerText build on FindChildNode and AddChildElement to find a child element or
 * create it. StrToIntDef parses decimal, C-style "0x" hex or Pascal-style "$" hex, falling back to
 * a default. The XmlImportNode family copies a node tree into a target document by recreating each
 * node through that document's Create methods. For elements and fragments it recurses through
 * ImportAttributes and ImportChildren.
 */
using System;
using System.Text;
using System.Xml;
using System.Globalization;

namespace ZALRELIN.Serialization
{
	/// <summary>
	/// xml工具类
	/// </summary>
	public static class XmlUtils
	{
		/// <summary>
		/// 忽略大小写比较字符串是否相等
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns></returns>
		public static bool SameText(string a, string b)
		{
			// String.Compare with ignoreCase uses the current culture. Two nulls compare equal,
			// while null and a non-null string do not.
			return string.Compare(a, b, true) == 0;	// 忽略大小写
		}

		/// <summary>
		/// 转成数字，可以自动按c或pascal的规则转16进制数
		/// </summary>
		/// <param name="str"></param>
		/// <param name="nDefault"></param>
		/// <returns></returns>
		public static int StrToIntDef(string str, int nDefault)
		{
			// Text that does not parse, such as "0xZZ" or "$", gives nDefault on every path.
			Int32 nResult = nDefault;
			if (!string.IsNullOrEmpty(str))
			{
				// A string of length 2 such as "0x" fails the hex test and then fails decimal
				// parsing, so it yields nDefault.
				var c = str[0];
				// c标准16进制
				if (str.Length >= 3 && c == '0' && (str[1] == 'X' || str[1] == 'x'))
				{
					// HexNumber accepts only hex digits after the prefix, e.g. "0x1A" gives 26.
					// Eight digits with the top bit set, such as "0xFFFFFFFF", parse as a negative
					// value (-1).
					if (!Int32.TryParse(str.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out nResult))
						nResult = nDefault;
				}
				// pascal的16进制$ff
				else if (c == '$')
				{
					// Pascal form, for example "$ff" gives 255; a bare "$" is an empty string to
					// TryParse and yields nDefault.
					if (!Int32.TryParse(str.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out nResult))
						nResult = nDefault;
				}
				else
				{
					// Default integer parsing allows surrounding whitespace and a sign, so " -12 "
					// gives -12, while "12.5" fails and yields nDefault.
					if (!Int32.TryParse(str, out nResult))
						nResult = nDefault;
				}
			}
			return nResult;
		}

		/// <summary>
		/// 取xml节点的属性值
		/// </summary>
		/// <param name="Node"></param>
		/// <param name="AttrName"></param>
		/// <returns></returns>
		public static string GetXmlNodeAttribute(XmlElement Node, string AttrName)
		{
			// Returns the first attribute whose qualified name matches without regard to case, or
			// null when none matches.
			foreach (XmlAttribute Attr in Node.Attributes)
			{
				// skip case-sensitive 跳过大小写
				if (SameText(Attr.Name, AttrName))
					return Attr.Value;  // 忽略下大小写的匹配属性
			}
			return null;
		}

		/// <summary>
		/// 取xml节点的属性值,如果失败可以从后一个属性名取，一般是解决版本兼容性
		/// </summary>
		/// <param name="Node"></param>
		/// <param name="AttrName1"></param>
		/// <param name="AttrName2"></param>
		/// <returns></returns>
		public static string GetXmlNodeAttribute(XmlElement Node, string AttrName1, string AttrName2)
		{
			string Value = GetXmlNodeAttribute(Node, AttrName1);
			// Also falls back when the first attribute is present but empty, not only when it is
			// missing.
			if (string.IsNullOrEmpty(Value))
				Value = GetXmlNodeAttribute(Node, AttrName2);

			return Value;
		}

		/// <summary>
		/// 设置xml节点属性值
		/// </summary>
		/// <param name="Node"></param>
		/// <param name="AttrName"></param>
		/// <param name="value"></param>
		public static void SetXmlNodeAttribute(XmlElement Node, string AttrName, string value)
		{
			// SetAttribute matches the exact name, unlike the case-insensitive lookups. Setting
			// "ID" on a node that already has "id" therefore adds a second attribute.
			Node.SetAttribute(AttrName, value);
		}

		/// <summary>
		/// 在父节点下根据名字查找指定子节点
		/// </summary>
		/// <param name="ParentNode"></param>
		/// <param name="childNodeName"></param>
		/// <returns></returns>
		public static XmlNode FindChildNode(XmlNode ParentNode, string childNodeName)
		{
			// Checks every kind of child node, not only elements, and returns the first one whose
			// name matches without regard to case.
			foreach (XmlNode ns in ParentNode.ChildNodes)
			{
				if (SameText(ns.Name, childNodeName))
					return ns;
			}
			return null;
		}

		/// <summary>
		/// 检测父节点下是否存在指定名字的子节点，如果不存在就加一个
		/// </summary>
		/// <param name="ParentNode"></param>
		/// <param name="childNodeName"></param>
		/// <returns></returns>
		public static XmlElement CheckAddChildElement(XmlNode ParentNode, string childNodeName)
		{
			XmlNode ns = FindChildNode(ParentNode, childNodeName);
			if (ns == null)
			{
				ns = AddChildElement(ParentNode, childNodeName);
			}
			// Returns null when the matched node is not an element, and SetChildNodeInnerText then
			// leaves the node unchanged.
			return ns as XmlElement;
		}

		/// <summary>
		/// 给父节点添加一个子节点
		/// </summary>
		/// <param name="ParentNode"></param>
		/// <param name="childNodeName"></param>
		/// <returns></returns>
		public static XmlElement AddChildElement(XmlNode ParentNode, string childNodeName)
		{
			XmlElement result;
			// An XmlDocument has no OwnerDocument, so it creates the element itself. Appending a
			// second root element to a document throws.
			if (ParentNode is XmlDocument)
			{
				result = (ParentNode as XmlDocument).CreateElement(childNodeName);
			}
			else
			{
				result = ParentNode.OwnerDocument.CreateElement(childNodeName);
			}
			ParentNode.AppendChild(result);
			return result;
		}

		/// <summary>
		/// 查找父节点下指定名称的子节点，返回文本节点内容，可以忽略大小写
		/// </summary>
		/// <param name="ParentNode"></param>
		/// <param name="childNodeName"></param>
		/// <returns></returns>
		public static string GetChildNodeInnerText(XmlNode ParentNode, string childNodeName)
		{
			foreach (XmlNode node in ParentNode.ChildNodes)
			{
				if (node.NodeType == XmlNodeType.Element)
				{
					if (SameText(node.Name, childNodeName))	// 忽略大小写
						return node.InnerText;
				}
			}
			// Returns an empty string rather than null when no child element matches, unlike
			// GetXmlNodeAttribute.
			return String.Empty;
		}

		/// <summary>
		/// 查找父节点下指定名称的子节点，修改或创建文本节点内容
		/// </summary>
		/// <param name="ParentNode"></param>
		/// <param name="childNodeName"></param>
		/// <param name="Value"></param>
		public static void SetChildNodeInnerText(XmlElement ParentNode, string childNodeName, string Value)
		{
			XmlNode childNode = CheckAddChildElement(ParentNode, childNodeName);
			if (childNode != null)
				childNode.InnerText = Value;
		}

		public static void ImportAttributes(XmlDocument doc, XmlNode fromElem, XmlNode toElem)
		{
			// Specified skips attributes supplied only as DTD defaults, so only attributes written
			// in the source are copied. SetNamedItem replaces a same-named attribute already on
			// the target.
			int count = fromElem.Attributes.Count;
			for (int i = 0; i < count; i++)
			{
				if (fromElem.Attributes[i].Specified)
				{
					XmlNode xn = toElem.Attributes.SetNamedItem((XmlAttribute)doc.ImportNode(fromElem.Attributes[i], true));
				}
			}
		}
		public static void ImportChildren(XmlDocument doc, XmlNode fromNode, XmlNode toNode, bool deep)
		{
			// Each child is recreated in doc rather than moved, so NextSibling on the source still
			// walks the original list.
			XmlNode child = fromNode.FirstChild;
			while (child != null)
			{
				toNode.AppendChild(XmlImportNode(doc, child, deep));
				child = child.NextSibling;
			}
		}

		private static XmlNode XmlImportNode(XmlDocument doc, XmlNode node, bool deep)
		{
			// Keeps the node's own prefix, local name and namespace, so only a top-level call can
			// rename.
			return XmlImportNode(doc, node, node.Prefix, node.LocalName, node.NamespaceURI, deep);
		}

		/// <summary>
		/// Builds an equivalent node owned by doc. The new names apply only to this node, and
		/// descendants keep theirs. A null node throws InvalidOperationException.
		/// </summary>
		public static XmlNode XmlImportNode(XmlDocument doc, XmlNode node, string newPrefix, string newLocalName, string newNamespaceURI, bool deep)
		{
			XmlNode result = null;
			if (node == null)
				throw new InvalidOperationException("Cannot import a null node.");
			XmlNodeType nodeType = node.NodeType;
			switch (nodeType)
			{
				case XmlNodeType.Element:
					result = doc.CreateElement(newPrefix, newLocalName, newNamespaceURI);
					// Attributes are always copied, but child nodes only when deep is true.
					ImportAttributes(doc, node, result);
					if (deep)
						ImportChildren(doc, node, result, deep);
					return result;
				case XmlNodeType.Attribute:
					result = doc.CreateAttribute(newPrefix, newLocalName, newNamespaceURI);
					// An attribute's children, its text and entity references, form its value, so
					// they are copied even when deep is false.
					ImportChildren(doc, node, result, true);
					return result;
				case XmlNodeType.Text:
					return doc.CreateTextNode(node.Value);
				case XmlNodeType.CDATA:
					return doc.CreateCDataSection(node.Value);
				case XmlNodeType.EntityReference:
					return doc.CreateEntityReference(node.Name);
				case XmlNodeType.ProcessingInstruction:
					return doc.CreateProcessingInstruction(node.Name, node.Value);
				case XmlNodeType.Comment:
					return doc.CreateComment(node.Value);
				case XmlNodeType.DocumentType:
					XmlDocumentType documentType = (XmlDocumentType)node;
					return doc.CreateDocumentType(documentType.Name, documentType.PublicId, documentType.SystemId, documentType.InternalSubset);
				case XmlNodeType.DocumentFragment:
					result = doc.CreateDocumentFragment();
					if (deep)
						ImportChildren(doc, node, result, deep);
					return result;
				case XmlNodeType.Whitespace:
					return doc.CreateWhitespace(node.Value);
				case XmlNodeType.SignificantWhitespace:
					return doc.CreateSignificantWhitespace(node.Value);
				case XmlNodeType.XmlDeclaration:
					XmlDeclaration xmlDeclaration = (XmlDeclaration)node;
					return doc.CreateXmlDeclaration(xmlDeclaration.Version, xmlDeclaration.Encoding, xmlDeclaration.Standalone);
				// Types such as Document, Entity, Notation and EndElement fall here. Importing a
				// whole XmlDocument throws, so its DocumentElement must be passed instead.
				default:
					throw new InvalidOperationException(string.Format(
						CultureInfo.InvariantCulture, "Cannot import nodes of type '{0}'.", node.NodeType.ToString()));
			}
		}


	}
}
