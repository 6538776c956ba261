/*
 * Maps .NET objects to and from plist node trees of NSDictionary and NSArray by reflecting over
 * public instance fields and properties, with System.Xml.Serialization attributes choosing key
 * names and skipping members. Reading creates the object, looks each member up by key, recurses
 * into dictionaries and arrays, and coerces values in GetMemberValue; SetMemberValue logs and
 * swallows coercion failures. Writing skips null and DefaultValue-equal members and emits scalars
 * as is, enumerables as NSArray and other objects as nested NSDictionary. A second write path
 * takes an old and a new object and writes only members that differ, and GetChanges compares two
 * full serializations key by key. Defining TRACE keeps the Trace.WriteLine calls here compiled in.
 */
#define TRACE
using System;
using System.Diagnostics;
using System.Reflection;
using System.Collections;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZALRELIN.Serialization {
	/// <summary>
	/// Holds no fields, so one instance can serve any number of calls; all state lives in the node
	/// and object arguments.
	/// </summary>
	public sealed class PListSerializer {
		public PListSerializer()
		{
		}
		/// <summary>
		/// The member that receives the root content is the first public field without XmlIgnore,
		/// but the property loop overwrites it. For a type with a field Items and a property Count,
		/// both unmarked, the content goes to Count. Content that is neither NSArray nor
		/// NSDictionary leaves the new object at its defaults.
		/// </summary>
		public object Deserialize(NSPropertyList proplist, Type objType) {
			object obj = CreateObject(objType);
			FieldInfo[] fiArr = objType.GetFields(BindingFlags.Instance | BindingFlags.Public);
			PropertyInfo[] propInfoArr = objType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
			MemberInfo memberInfo = null;
			foreach (FieldInfo fi in fiArr) {
				object[] attributes = fi.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
				if (attributes.Length == 0) {
					memberInfo = fi;
					break;
				}
			}
			foreach (PropertyInfo pi in propInfoArr) {
				object[] attributes = pi.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
				if (attributes.Length == 0) {
					memberInfo = pi;
					break;
				}
			}
			object contentObj = proplist.ContentObject;
			if (contentObj != null && memberInfo != null) {
				object memberValue = null;
				if(contentObj is NSArray)
				{
					// The empty element name makes DeserializeArray read the XmlArrayItem
					// attribute for the item type. The member type is expected to be an array,
					// because its element type becomes the item type.
					memberValue = DeserializeArray(contentObj as NSArray, memberInfo, GetMemberType(memberInfo), String.Empty);
				}
				else if (contentObj is NSDictionary)
				{
					memberValue = Deserialize(contentObj as NSDictionary, GetMemberType(memberInfo));
				}
				if (memberValue != null) {
					SetMemberValue(memberInfo, obj, memberValue);
				}
			}
			return obj;
		}

		/// <summary>
		/// CreateObject needs a public parameterless constructor; value types always have one.
		/// </summary>
		public object Deserialize(NSDictionary Node, Type objType) {
			object obj = CreateObject(objType);
			Deserialize(Node, obj, objType);
			return obj;
		}

		public void Deserialize(NSDictionary Node, object obj) {
			Deserialize(Node, obj, obj.GetType());
		}

		/// <summary>
		/// Fields are filled before properties, so a property setter can rely on fields already
		/// set. The deserialization callback runs last and receives the source node as its sender.
		/// </summary>
		public void Deserialize(NSDictionary Node, object obj, Type objType) {
			FieldInfo[] fiArr = objType.GetFields(BindingFlags.Instance | BindingFlags.Public);
			PropertyInfo[] propInfoArr = objType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
			Deserialize(Node, obj, fiArr);
			Deserialize(Node, obj, propInfoArr);
			IDeserializationCallback deserializationCallback = obj as IDeserializationCallback;
			if (deserializationCallback != null) {
				deserializationCallback.OnDeserialization(Node);
			}
		}
		/// <summary>
		/// Returns null for members that are neither fields nor properties; the callers here pass
		/// only fields and properties.
		/// </summary>
		private Type GetMemberType(MemberInfo memberInfo)
		{
			FieldInfo fi = memberInfo as FieldInfo;
			if (fi != null)
			{
				return fi.FieldType;
			}
			PropertyInfo pi = memberInfo as PropertyInfo;
			if (pi != null)
			{
				return pi.PropertyType;
			}
			return null;
		}
		/// <summary>
		/// Array-typed members take the array path before their attributes are examined. Other
		/// members with no attributes at all go straight to the default child lookup.
		/// </summary>
		private void Deserialize(NSDictionary Node, object obj, MemberInfo[] memberInfos) {
			foreach (MemberInfo memberInfo in memberInfos) {
				Type childType = GetMemberType(memberInfo);
				if (childType.IsArray) {
					DeserializeChildArrayNode(Node, obj, memberInfo, childType);
				} else {
					// The flag stays true for attributes unrelated to XML, such as DefaultValue,
					// so those members still reach DeserializeChildNode. Only the first recognised
					// XML attribute counts, because the loop breaks once the flag drops.
					object[] attributes = memberInfo.GetCustomAttributes(true);
					if (attributes.Length == 0) {
						DeserializeChildNode(Node, obj, memberInfo, childType);
					} else {
						bool isDeserialize = true;
						foreach (Attribute attribute in attributes) {
							// The value is looked up with TryGetValue rather than the
							// case-insensitive scan, and it is handed to SetMemberValue raw. A
							// dictionary stored under that key is therefore not turned into an
							// object.
							if (attribute is XmlAttributeAttribute) {
								XmlAttributeAttribute attrAttribute = (XmlAttributeAttribute)attribute;
								string name = attrAttribute.AttributeName;
								if (string.IsNullOrEmpty(name)) {
									name = memberInfo.Name;
								}
								object keyValue;
								if (Node.TryGetValue(name, out keyValue)) {
									SetMemberValue(memberInfo, obj, keyValue);
								}
								isDeserialize = false;

							}
							else if (attribute is XmlElementAttribute) {
								XmlElementAttribute eleAttribute = (XmlElementAttribute)attribute;
								string name = eleAttribute.ElementName;
								if (string.IsNullOrEmpty(name)) {
									name = memberInfo.Name;
								}
								object keyValue;

								if (Node.TryGetValue(name, out keyValue)) {
									SetMemberValue(memberInfo, obj, keyValue);
								}
								isDeserialize = false;
							}
							else if (attribute is XmlTextAttribute) {
								// XmlText members are read from no key; they stay at the value the
								// constructor gave them.
								isDeserialize = false;
							}
							else if (attribute is XmlIgnoreAttribute) {
								// ignore
								isDeserialize = false;
							}
							if (isDeserialize == false) {
								break;
							}
						}
						if (isDeserialize) {
							DeserializeChildNode(Node, obj, memberInfo, childType);
						}
					}
				}
			}
		}
		/// <summary>
		/// Matches the value's text against each field's XmlEnum name, ignoring case, and returns
		/// the matching field's boxed value. If nothing matches, the input is returned unchanged,
		/// and GetMemberValue then parses it as a member name. Example: for On marked
		/// [XmlEnum("1")], the input "1" yields On, while "On" comes back as the string "On".
		/// </summary>
		public object XmlValueToEnumValue(Type enumType, object value)
		{
			FieldInfo[] fiArr = enumType.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.GetField);
			foreach (FieldInfo fi in fiArr)
			{
				XmlEnumAttribute attribute = (XmlEnumAttribute)Attribute.GetCustomAttribute(fi, typeof(XmlEnumAttribute), true);
				if (attribute != null)
				{
					if (String.Compare(attribute.Name, value.ToString(), true) == 0)
					{
						// InvokeMember with GetField reads the static field named by fi.Name; for
						// a static field the target argument plays no part.
						return enumType.InvokeMember(fi.Name, BindingFlags.GetField, null, value, null);
					}
				}
			}
			return value;
		}
		/// <summary>
		/// Coerces a raw plist value to the member type. A string given to a byte[] member is
		/// decoded as Base64. Enums accept an XmlEnum name or a name, matched without regard to
		/// case, or a boxed int.
		/// The unboxing cast throws for any other numeric type, and SetMemberValue catches and logs
		/// that.
		/// </summary>
		private object GetMemberValue(Type memberType, object value)
		{
			// A string that is not valid Base64 throws FormatException here, and SetMemberValue
			// catches it.
			if(value is string && memberType.IsArray == true && memberType == typeof(byte[]))
			{
				value = Convert.FromBase64String(value as String);
			}
			else if (memberType.IsEnum)
			{
				// XmlValueToEnumValue returns either an enum value, whose ToString is its member
				// name, or the original string, so Enum.Parse always receives a name to parse
				// without regard to case.
				if (value is string)
					value = Enum.Parse(memberType, XmlValueToEnumValue(memberType, value).ToString(), true);
				else
					value = Enum.ToObject(memberType, (int)value);
			}
			else if (memberType.IsAnsiClass &&
				  memberType.IsValueType &&
				 (memberType.IsPrimitive == false))
			{
				// Only non-primitive structs reach this branch, for example DateTime, decimal,
				// Nullable<T> and user structs.
				object[] converters = memberType.GetCustomAttributes(typeof(TypeConverterAttribute), true);
				if (converters.Length > 0)
				{
					TypeConverterAttribute converterAttribute =
						(TypeConverterAttribute)converters[0];
					// If Type.GetType cannot resolve the converter name it returns null and
					// CreateInstance throws; the exception reaches SetMemberValue's catch and the
					// member stays unset.
					TypeConverter converter =
						(TypeConverter)Activator.CreateInstance(Type.GetType(converterAttribute.ConverterTypeName));

					value = Convert.ChangeType(converter.ConvertFrom(value), memberType);
				}
				else if (memberType.IsInterface == false &&
						 memberType.IsGenericType &&
						 memberType.GetGenericTypeDefinition().Equals(typeof(Nullable<>))) 
				{
					// Converts to the underlying type, and the boxed result is assignable to the
					// nullable member. Example: an int? member given the long 5 gets
					// Convert.ChangeType(5L, typeof(int)), which is 5.
					Type t = memberType.GetGenericArguments()[0];
					value = Convert.ChangeType(value, t);
				}
				else {
					value = Convert.ChangeType(value, memberType);
				}
			}
			else if(!memberType.IsGenericType)
			{
				// Covers primitives, strings and non-generic classes. For a value that is not
				// IConvertible, ChangeType returns it only when its type equals memberType
				// exactly. Generic members such as List<T> skip conversion and are set as built.
				value = Convert.ChangeType(value, memberType);
			}
			return value;
		}
		/// <summary>
		/// Any exception from coercion or from the set itself, including a property without a
		/// setter, is written to Trace, and the member keeps its previous value.
		/// </summary>
		private void SetMemberValue(MemberInfo memberInfo, object obj, object value) {
			FieldInfo fi = memberInfo as FieldInfo;
			if (fi != null) {
				try {
					value = GetMemberValue(fi.FieldType, value);
					fi.SetValue(obj, value);
				}
				catch (Exception e) {
					Trace.WriteLine(
						string.Format("Deserialize {0}.{1} error:", obj.GetType().FullName, memberInfo.Name) +
						e.Message);
				}
			}
			else {
				PropertyInfo pi = memberInfo as PropertyInfo;
				if (pi != null) {
					try {
						value = GetMemberValue(pi.PropertyType, value);
						pi.SetValue(obj, value, null);
					}
					catch (Exception e) {
						Trace.WriteLine(
							string.Format("Deserialize {0}.{1} error:", obj.GetType().FullName, memberInfo.Name) +
							e.Message);
					}
				}
			}
		}
		/// <summary>
		/// The key comes from the XmlElement name, then the XmlArray name, then the member name,
		/// and the lookup ignores case. A missing key leaves the member untouched.
		/// </summary>
		private void DeserializeChildArrayNode(NSDictionary Node, object obj, MemberInfo memberInfo, Type childType) {
			string elementName = String.Empty;
			XmlElementAttribute eleAttribute = (XmlElementAttribute)(System.Attribute.GetCustomAttribute(memberInfo, typeof(XmlElementAttribute), true));
			if (eleAttribute != null) {
				elementName = eleAttribute.ElementName;
			}
			else {
				XmlArrayAttribute arrAttribute = (XmlArrayAttribute)(System.Attribute.GetCustomAttribute(memberInfo, typeof(XmlArrayAttribute), true));
				if (arrAttribute != null) {
					elementName = arrAttribute.ElementName;
				}
			}
			if (string.IsNullOrEmpty(elementName)) {
				elementName = memberInfo.Name;
			}
			object childNode = GetChildNode(Node, elementName);
			NSArray childEleList = childNode as NSArray;
			// The name is cleared so that DeserializeArray takes the item name and type from
			// XmlArrayItem instead of reusing the array's key.
			elementName = string.Empty;
			if (childEleList != null) {
				object childObjs = DeserializeArray(childEleList, memberInfo, childType, elementName);
				SetMemberValue(memberInfo, obj, childObjs);
			}
			else if (childNode is string) {
				// A string here is taken as Base64 data for a byte[] member. It is decoded before
				// SetMemberValue's try block, so a malformed string throws out of the deserialize
				// call.
				SetMemberValue(memberInfo, obj, Convert.FromBase64String((string)childNode));
			}
			else if (childNode != null) {
				SetMemberValue(memberInfo, obj, childNode);
			}
		}
		/// <summary>
		/// The key comes from the XmlElement name or the member name. Dictionaries and arrays are
		/// built into objects or collections; any other non-null node is passed raw for
		/// GetMemberValue to coerce.
		/// </summary>
		private void DeserializeChildNode(NSDictionary Node, object obj, MemberInfo memberInfo, Type childType) {
			string elementName = String.Empty;
			XmlElementAttribute eleAttribute = (XmlElementAttribute)(System.Attribute.GetCustomAttribute(memberInfo, typeof(XmlElementAttribute), true));
			if (eleAttribute != null) {
				elementName = eleAttribute.ElementName;
			}
			if (string.IsNullOrEmpty(elementName)) {
				elementName = memberInfo.Name;
			}
			object childNode = GetChildNode(Node, elementName);
			NSDictionary childEle = childNode as NSDictionary;
			if (childEle != null) {
				object childObj = DeserializeChildObject(childEle, memberInfo, childType);
				SetMemberValue(memberInfo, obj, childObj);
			}
			else if (childNode is NSArray){
				object childObj = DeserializeChildObject(childNode, memberInfo, childType);
				SetMemberValue(memberInfo, obj, childObj);
			}
			else if (childNode != null) {
				SetMemberValue(memberInfo, obj, childNode);
			}
		}
		/// <summary>
		/// The order of checks matters. Nested types are assumed to arrive as dictionaries, and
		/// string is handled before the IEnumerable test because string implements IEnumerable. A
		/// non-collection class that receives an NSArray falls to the last branch and returns null.
		/// </summary>
		private object DeserializeChildObject(object childEle, MemberInfo memberInfo, Type childType){
			object childObj = null;
			if (childType.IsNested) {
				childObj = Deserialize((NSDictionary)childEle, childType);
			}
			else if (childType.IsEnum)	{
				// The node's text is matched against XmlEnum names; if nothing matches, the text
				// is returned for GetMemberValue to parse as a member name.
				childObj = XmlValueToEnumValue(childType, childEle.ToString());
			}
			else if (childType.IsValueType)	{
				childObj = childEle;
			}
			else if (childType.IsPrimitive || childType == typeof(string)) {
				childObj = childEle;
			}
			else if (HasInterface(childType, typeof(IEnumerable))) {
				childObj = DeserializeEnumerable((NSArray)childEle, memberInfo, childType);
			}
			else {
				NSDictionary dictEle = childEle as NSDictionary;
				if (dictEle != null) {
					childObj = Deserialize(dictEle, childType);
				}
			}
			return childObj;
		}
		/// <summary>
		/// Only dictionary nodes arrive here from DeserializeArray. Nested structs are built from
		/// the dictionary the way classes are, while non-nested structs and strings get the node
		/// back unchanged.
		/// </summary>
		private object DeserializeArrayItem(object childNode, Type childType)	{
			object childObj = null;
			if (childType.IsEnum) {
				childObj = XmlValueToEnumValue(childType, childNode);
			}
			else if (childType.IsNested == false && childType.IsValueType) {
				childObj = childNode;
			}
			else if (childType.IsPrimitive || childType == typeof(string)) {
				childObj = childNode;
			}
			else {
				NSDictionary childEle = childNode as NSDictionary;
				if (childEle != null) {
					childObj = Deserialize(childEle, childType);
				}
			}
			return childObj;
		}
		/// <summary>
		/// Returns the first entry whose key matches without regard to case and whose value is a
		/// dictionary; entries that match the name but hold other values are passed over.
		/// </summary>
		private NSDictionary GetChildElement(NSDictionary Node, string eleName) {
			foreach (KeyValuePair<string, object> child in Node)
			{
				if (child.Value is NSDictionary && string.Compare(child.Key, eleName, true) == 0){
					return child.Value as NSDictionary;
				}
			}
			return null;
		}
		/// <summary>
		/// Performs a linear scan that ignores case, returning the first match in the dictionary's
		/// enumeration order. Keys that differ only in case therefore resolve to whichever is
		/// enumerated first. Returns null when nothing matches, and callers treat that as an absent
		/// key.
		/// </summary>
		private object GetChildNode(NSDictionary Node, string eleName)
		{
			foreach (KeyValuePair<string, object> child in Node)
			{
				if ( string.Compare(child.Key, eleName, true) == 0) {
					return child.Value;
				}
			}
			return null;
		}
		/// <summary>
		/// GetInterfaces lists interfaces inherited through other interfaces too, so List&lt;T&gt;
		/// matches IEnumerable even though it names it only through IList and IEnumerable&lt;T&gt;.
		/// </summary>
		private bool HasInterface(Type type, Type intf) {
			foreach (Type intfType in type.GetInterfaces()) {
				if (intfType == intf)
					return true;
			}
			return false;
		}
		// deserialize array
		private object DeserializeArray(NSArray Node, MemberInfo memberInfo, Type childType, string elementName) {
			// The item type defaults to the array's element type, and an XmlArrayItem Type
			// overrides it for the dictionary items built below.
			Type itemType = childType.GetElementType();
			if (string.IsNullOrEmpty(elementName)) {
				XmlArrayItemAttribute eleAttribute = (XmlArrayItemAttribute)(System.Attribute.GetCustomAttribute(memberInfo, typeof(XmlArrayItemAttribute), true));
				if (eleAttribute != null) {
					elementName = eleAttribute.ElementName;
					if (eleAttribute.Type != null)
						itemType = eleAttribute.Type;
				}
				else {
					elementName = itemType.Name;
				}
			}
			ArrayList items = new ArrayList();
			// Dictionary items are built into itemType objects; every other node, such as a number
			// or a string, is stored as is.
			foreach(object childNode in Node)
			{
				if(childNode is NSDictionary)
				{
					object item = DeserializeArrayItem(childNode as NSDictionary, itemType);
					items.Add(item);
				}
				else
				{
					items.Add(childNode);
				}
				
			}
			// ToArray copies into a new array of itemType and throws InvalidCastException if an
			// element cannot be stored in that element type.
			return items.ToArray(itemType);
		}
		/// <summary>
		/// Builds the collection with its parameterless constructor and fills it from the array's
		/// items. A collection type that matches neither branch below is returned empty.
		/// </summary>
		private object DeserializeEnumerable(NSArray Node, MemberInfo memberInfo, Type childType) {
			IEnumerable itemEnumerable = (IEnumerable)CreateObject(childType);
			MethodInfo miAdd = childType.GetMethod("Add", new Type[] { typeof(object) });

			XmlArrayItemAttribute eleAttribute = (XmlArrayItemAttribute)(System.Attribute.GetCustomAttribute(memberInfo, typeof(XmlArrayItemAttribute), true));
			
			// With XmlArrayItem naming a Type and a public Add(object), that Type decides the item
			// type and only dictionary entries are added. The collection is returned from this
			// branch.
			if (eleAttribute != null)
			{
				// For List<T> with T other than object, GetMethod finds no public Add(object),
				// because the IList.Add implementation is explicit. Such lists fall through to the
				// IList path even when XmlArrayItem names a Type.
				if (miAdd != null && eleAttribute.Type != null)
				{
					string elementName = eleAttribute.ElementName;
					Type itemType = eleAttribute.Type;
					foreach(object childNode in Node)
					{
						if (string.IsNullOrEmpty(elementName)) {
							XmlRootAttribute eleAttr = (XmlRootAttribute)(System.Attribute.GetCustomAttribute(itemType, typeof(XmlRootAttribute), true));
							if (eleAttr != null) {
								elementName = eleAttr.ElementName;
							}
						}
						if(childNode is NSDictionary)
						{
							NSDictionary childEle = childNode as NSDictionary;
							object item = Deserialize(childEle, itemType);
							miAdd.Invoke(itemEnumerable, new object[] { item });
						}
					}
					return itemEnumerable;
				}
			}
			IList itemList = itemEnumerable as IList;
			// The int indexer supplies the item type: for List<Foo>, Item has type Foo, so
			// dictionary items are built as Foo and other nodes are added raw.
			PropertyInfo piItem = childType.GetProperty("Item", new Type[] { typeof(int) });
			if (itemList != null && piItem != null)
			{
				Type itemType = piItem.PropertyType;
				foreach (object childNode in Node)
				{
					if(childNode is NSDictionary){
						NSDictionary childEle = childNode as NSDictionary;
						object item = Deserialize(childEle, itemType);
						itemList.Add(item);
					}
					else
					{
						itemList.Add(childNode);
					}
				}
			}
			return itemEnumerable;
		}

		/// <summary>
		/// Activator.CreateInstance throws MissingMethodException when a class has no public
		/// parameterless constructor; this class does not catch that.
		/// </summary>
		private object CreateObject(Type objType)
		{
			return Activator.CreateInstance(objType);
		}
		/// <summary>
		/// Values equal to their DefaultValue are omitted, and the key follows the same XmlElement,
		/// XmlArray and member-name order that reading uses. Only arrays with an XmlElement
		/// attribute, other than byte[], go through SerializeArray. Other arrays reach the
		/// IEnumerable branch of SerializeObject and become one NSArray.
		/// </summary>
		private void SerializeChildNode(NSDictionary Node, object obj, MemberInfo memberInfo, object childObj) {
			Type childType = childObj.GetType();
			if (IsDefaultValue(memberInfo, childType, childObj)) {
				return;
			}
			string elementName = String.Empty;
			XmlElementAttribute eleAttribute = (XmlElementAttribute)(System.Attribute.GetCustomAttribute(memberInfo, typeof(XmlElementAttribute), true));
			if (eleAttribute != null) {
				elementName = eleAttribute.ElementName;
			}
			else {
				XmlArrayAttribute arrAttribute = (XmlArrayAttribute)(System.Attribute.GetCustomAttribute(memberInfo, typeof(XmlArrayAttribute), true));
				if (arrAttribute != null) {
					elementName = arrAttribute.ElementName;
				}
			}
			if (string.IsNullOrEmpty(elementName)) {
				elementName = memberInfo.Name;
			}
			if (childType.IsArray && eleAttribute != null && !(childObj is byte[]))
			{
				SerializeArray(Node, memberInfo, childObj as Array, elementName);
			}
			else
			{
				SerializeObject(Node, memberInfo, elementName, childType, childObj);
			}
		}

		/// <summary>
		/// byte[] is stored raw, ahead of every other check. Nested types skip the scalar branch,
		/// so a struct declared inside another type becomes a nested dictionary of its members.
		/// </summary>
		private void SerializeObject(NSDictionary Node, MemberInfo memberInfo, string elementName, Type childType, object childObj) {
			if (childObj is byte[])
				Node.Add(elementName, childObj);
			else if (childType.IsNested == false && (childType.IsPrimitive || childObj is string || childType.IsValueType))
			{
				if (childType.IsEnum) {
					Node.Add(elementName, childObj.ToString());
				}
				else if (childObj is IEnumerable && childType.IsValueType) {
					NSArray childEle = new NSArray();
					Node.Add(elementName, childEle);
					SerializeEnumerable(childEle, memberInfo, (IEnumerable)childObj);
				}
				else if (childType.IsAnsiClass &&
						  childType.IsValueType &&
						 (childType.IsPrimitive == false)) {
					// A struct that carries a TypeConverter is written as its string form, which
					// GetMemberValue reads back through ConvertFrom.
					object[] converters = childType.GetCustomAttributes(typeof(TypeConverterAttribute), true);
					if (converters.Length > 0) {
						TypeConverterAttribute converterAttribute =
							(TypeConverterAttribute)converters[0];
						TypeConverter converter =
							(TypeConverter)Activator.CreateInstance(Type.GetType(converterAttribute.ConverterTypeName));
						Node.Add(elementName, converter.ConvertToString(childObj));
					}
					else {
						Node.Add(elementName, childObj);
					}
				}
				else
				{

					Node.Add(elementName, childObj);
				}
			}
			else if (childObj is IEnumerable)
			{
				NSArray childEle = new NSArray();
				Node.Add(elementName, childEle);
				SerializeEnumerable(childEle, memberInfo, (IEnumerable)childObj);
			}
			else
			{
				// Any other object becomes a nested dictionary of its own public members through
				// Serialize, which also runs its serialization callback.
				NSDictionary childEle = new NSDictionary();
				Node.Add(elementName, childEle);
				Serialize(childEle, childObj);
			}
		}

		/// <summary>
		/// Serializable array types are written whole under elementName. Otherwise each item is
		/// written by SerializeObject under the same key, item by item.
		/// </summary>
		private void SerializeArray(NSDictionary Node, MemberInfo memberInfo, Array array, string elementName) {
			Type itemType = array.GetType().GetElementType();
			if (string.IsNullOrEmpty(elementName)) {
				XmlArrayItemAttribute eleAttribute = (XmlArrayItemAttribute)(System.Attribute.GetCustomAttribute(memberInfo, typeof(XmlArrayItemAttribute), true));
				if (eleAttribute != null) {
					elementName = eleAttribute.ElementName;
					if (eleAttribute.Type != null)
						itemType = eleAttribute.Type;
				}
				else {
					elementName = itemType.Name;
				}
			}
			if (array.GetType().IsSerializable)
			{
				SerializeObject(Node, memberInfo, elementName, itemType, array);
			}
			else {
				foreach (object obj in array)
				{
					SerializeObject(Node, memberInfo, elementName, itemType, obj);
				}
			}
		}

		/// <summary>
		/// Class items other than strings each become a nested dictionary; numbers, strings, enums
		/// and structs are appended as they are.
		/// </summary>
		private void SerializeEnumerable(NSArray Node, MemberInfo memberInfo, IEnumerable enumerable) {
			string elementName = String.Empty;
			XmlArrayItemAttribute eleAttribute = (XmlArrayItemAttribute)(System.Attribute.GetCustomAttribute(memberInfo, typeof(XmlArrayItemAttribute), true));
			if (eleAttribute != null) {
				elementName = eleAttribute.ElementName;
			}
			foreach (object item in enumerable) {
				Type itemType = item.GetType();
				if (string.IsNullOrEmpty(elementName)) {
					XmlRootAttribute eleAttr = (XmlRootAttribute)(System.Attribute.GetCustomAttribute(itemType, typeof(XmlRootAttribute), true));
					if (eleAttr != null) {
						elementName = eleAttr.ElementName;
					}
				}
				if (string.IsNullOrEmpty(elementName)) {
					elementName = itemType.Name;
				}
				if (itemType.IsClass && itemType.IsPrimitive == false && (item is string) == false) {
					NSDictionary childEle = new NSDictionary();
					Node.Add(childEle);
					Serialize(childEle, item);
				}
				else {
					Node.Add(item);
				}
			}
		}
		/// <summary>
		/// The DefaultValue is converted to the value's runtime type before comparing. Example:
		/// [DefaultValue(0)] on a long field gives ChangeType(0, long) = 0L, which equals a stored
		/// 0L; without the conversion, Equals(0L, 0) would be false. A null default for a value
		/// type is never equal, and a failed conversion falls back to comparing the raw values.
		/// </summary>
		private bool IsDefaultValue(MemberInfo memberInfo, Type childType, object childObj) {
			DefaultValueAttribute defaultValueAttribute =
				(DefaultValueAttribute)System.Attribute.GetCustomAttribute(memberInfo, typeof(DefaultValueAttribute), true);
			if (defaultValueAttribute != null) {
				try {
					object val;
					if (childType.IsValueType == false || defaultValueAttribute.Value != null)
						val = Convert.ChangeType(defaultValueAttribute.Value, childType);
					else
						val = defaultValueAttribute.Value;
					return object.Equals(childObj, val);
				}
				catch (Exception ) {
					return object.Equals(childObj, defaultValueAttribute.Value);
				}
			}
			return false;
		}
		/// <summary>
		/// GetMemberValue returns null for null members and for read failures, and such members get
		/// no key at all.
		/// </summary>
		private void Serialize(NSDictionary Node, object obj, MemberInfo[] memberInfos) {
			foreach (MemberInfo memberInfo in memberInfos) {
				object memberValue = GetMemberValue(memberInfo, obj);
				if (memberValue == null) {
					continue;
				}
				Type memberType = memberValue.GetType();
				bool isByte = (memberValue is byte[]);
				// Arrays other than byte[] skip the attribute loop, so XmlIgnore and XmlAttribute
				// have no effect on them.
				if (memberType.IsArray && (memberValue is string) == false && isByte == false) {
					SerializeChildNode(Node, obj, memberInfo, memberValue);
				}
				else {
					object[] attributes = memberInfo.GetCustomAttributes(true);
					if (attributes.Length == 0) {
						SerializeChildNode(Node, obj, memberInfo, memberValue);
					}
					else {
						bool isSerializable = true;
						foreach (Attribute attribute in attributes) {
							if (attribute is XmlAttributeAttribute) {
								XmlAttributeAttribute attrAttribute = (XmlAttributeAttribute)attribute;
								string name = attrAttribute.AttributeName;
								if (string.IsNullOrEmpty(name)) {
									name = memberInfo.Name;
								}
								// XmlAttribute and XmlElement values are assigned as is under
								// their names. A class-typed member marked this way is stored as
								// the object itself, not as a nested dictionary.
								if (IsDefaultValue(memberInfo, memberType, memberValue) == false) {
									Node[name] = memberValue;
								}
								isSerializable = false;
							}
							else if (attribute is XmlElementAttribute) {
								XmlElementAttribute eleAttribute = (XmlElementAttribute)attribute;
								string name = eleAttribute.ElementName;
								if (string.IsNullOrEmpty(name)) {
									name = memberInfo.Name;
								}
								if (IsDefaultValue(memberInfo, memberType, memberValue) == false) {
									Node[name] = memberValue;
								}
								isSerializable = false;
							}
							else if (attribute is XmlTextAttribute) {
								// XmlText values are written under the member name with no
								// DefaultValue check.
								Node[memberInfo.Name] = memberValue;
								isSerializable = false;
							}
							else if (attribute is XmlIgnoreAttribute) {
								// ignore
								isSerializable = false;
							}
							if (isSerializable == false) {
								break;
							}
						}
						if (isSerializable) {
							SerializeChildNode(Node, obj, memberInfo, memberValue);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Names the new child from XmlRoot's ElementName, falling back to the type name. It adds a
		/// fresh dictionary under that name and fills it from obj.
		/// </summary>
		public NSDictionary SerializeToNewChild(NSDictionary Node, object obj) {
			string elementName = String.Empty;
			object attributes = System.Attribute.GetCustomAttribute(obj.GetType(), typeof(XmlRootAttribute), true);
			if (attributes != null) {
				elementName = (attributes as XmlRootAttribute).ElementName;
			}
			else {
				elementName = obj.GetType().Name;
			}
			NSDictionary newItem = new NSDictionary();
			Node.Add(elementName, newItem);
			Serialize(newItem, obj);
			return newItem;
		}
		
		public void Serialize(NSDictionary Node, object obj) {
			Type objType = obj.GetType();
			Serialize(Node, objType, obj);
		}

		/// <summary>
		/// The callback runs before any member is written and receives the target node. Fields are
		/// written before properties.
		/// </summary>
		public void Serialize(NSDictionary Node, Type objType, object obj) {
			ISerializationCallback serializationCallback = obj as ISerializationCallback;
			if(serializationCallback != null)
			{
				serializationCallback.OnSerialization(Node);
			}

			FieldInfo[] fiArr = objType.GetFields(BindingFlags.Instance | BindingFlags.Public);
			PropertyInfo[] propInfoArr = objType.GetProperties(BindingFlags.Instance | BindingFlags.Public);

			Serialize(Node, obj, fiArr);
			Serialize(Node, obj, propInfoArr);
		}

	

		/// <summary>
		/// Gets the Xml value that should be written as an attribute/element for the specified enum value.
		/// The value defined in <see cref="XmlEnumAttribute"/> for the enum field matching this value will be returned.
		/// </summary>
		public object GetEnumValue(Type enumType, object value) {
			FieldInfo[] fiArr = enumType.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.GetField);

			foreach (FieldInfo fi in fiArr) {
				object val = enumType.InvokeMember(fi.Name, BindingFlags.GetField, null, value, null);
				if (val.Equals(value)) {
					XmlEnumAttribute attribute = (XmlEnumAttribute)Attribute.GetCustomAttribute(fi, typeof(XmlEnumAttribute), true);
					if (attribute != null) {
						return attribute.Name;
					}
					break;
				}
			}
			return value;
		}

		/// <summary>
		/// Getter and conversion exceptions are written to Trace and turned into null, which every
		/// caller treats as nothing to write.
		/// </summary>
		private object GetMemberValue(MemberInfo memberInfo, object obj) {
			FieldInfo fi = memberInfo as FieldInfo;
			if (fi != null) {
				try {
					object value = fi.GetValue(obj);
					// Enum fields yield the XmlEnum name or the enum value. Generic values, byte[]
					// and values already of the declared type, such as a collection in an interface
					// field, pass through; everything else goes through Convert.ChangeType to the
					// declared type.
					return fi.FieldType.IsEnum ? GetEnumValue(fi.FieldType, value) :
						(fi.FieldType.IsGenericType == true ? value : (value is byte[] || fi.FieldType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, fi.FieldType)));
				}
				catch (Exception e) {
					Trace.WriteLine(e.Message);
				}
			}
			else {
				PropertyInfo pi = memberInfo as PropertyInfo;
				if (pi != null) {
					try {
						object value = pi.GetValue(obj, null);
						// Enum properties yield the XmlEnum name or the enum value, as enum
						// fields do.
						return pi.PropertyType.IsEnum ? GetEnumValue(pi.PropertyType, value) :
							(pi.PropertyType.IsGenericType == true ? value : (value is byte[] || pi.PropertyType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, pi.PropertyType)));
					}
					catch (Exception e) {
						Trace.WriteLine(e.Message);
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Reuses the dictionary already stored under the XmlRoot or type name, creating one if the
		/// key is absent; an existing value under that key must be an NSDictionary, or the cast
		/// throws. Only members that differ between newObj and oldObj are written into it.
		/// </summary>
		public void SerializeToNewChild(NSDictionary Node, Type objType, object newObj, object oldObj)
		{
			string elementName = String.Empty;
			object attributes = System.Attribute.GetCustomAttribute(objType, typeof(XmlRootAttribute), true);
			if (attributes != null)
			{
				elementName = (attributes as XmlRootAttribute).ElementName;
			}
			else
			{
				elementName = objType.Name;
			}

			object keyValue;
			if (Node.TryGetValue(elementName, out keyValue) == false)
			{
				keyValue = new NSDictionary();
				Node.Add(elementName, keyValue);
			}
			Serialize((NSDictionary)keyValue, objType, newObj, oldObj);
		}
		/// <summary>
		/// Unlike the single-object Serialize, this overload runs no serialization callback.
		/// Members are reflected from objType and read from both objects.
		/// </summary>
		public void Serialize(NSDictionary Node, Type objType, object newObj, object oldObj)
		{			 
			FieldInfo[] fiArr = objType.GetFields(BindingFlags.Instance | BindingFlags.Public);
			PropertyInfo[] propInfoArr = objType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
			Serialize(Node, newObj, oldObj, fiArr);
			Serialize(Node, newObj, oldObj, propInfoArr);
		}
		/// <summary>
		/// If oldObj is null, reading its members throws; GetMemberValue logs that and returns
		/// null, so every non-null member of newObj counts as changed and is written.
		/// </summary>
		private void Serialize(NSDictionary Node, object newObj, object oldObj, MemberInfo[] memberInfos)
		{
			foreach (MemberInfo memberInfo in memberInfos)
			{
				object newMemberValue = GetMemberValue(memberInfo, newObj);
				object oldMemberValue = GetMemberValue(memberInfo, oldObj);
				if (newMemberValue == null)
				{
					continue;
				}
				if (IsSameValue(memberInfo, newMemberValue, oldMemberValue)) {
					continue;
				}

				Type memberType = newMemberValue.GetType();

				// Unlike full serialization, byte[] is not excluded here, so a changed byte array
				// also takes the SerializeChildNode path.
				if (memberType.IsArray)
				{
					SerializeChildNode(Node, newObj, memberInfo, newMemberValue, oldMemberValue);
				}
				else
				{
					object[] attributes = memberInfo.GetCustomAttributes(true);
					if (attributes.Length == 0)
					{
						SerializeChildNode(Node, newObj, memberInfo, newMemberValue, oldMemberValue);
					}
					else
					{
						bool isSerializable = true;
						// XmlElement is not handled in this loop, so such members keep the flag
						// true and reach SerializeChildNode, which names them by XmlElement and
						// nests classes.
						foreach (Attribute attribute in attributes)
						{
							if (attribute is XmlAttributeAttribute)
							{
								XmlAttributeAttribute attrAttribute = (XmlAttributeAttribute)attribute;
								string name = attrAttribute.AttributeName;
								if (string.IsNullOrEmpty(name))
								{
									name = memberInfo.Name;
								}
								if (IsDefaultValue(memberInfo, memberType, newMemberValue) == false) {
									Node[name] = newMemberValue;
								}
								isSerializable = false;
							}
							else if (attribute is XmlTextAttribute)
							{
								Node[memberInfo.Name] = newMemberValue;
								isSerializable = false;
							}
							else if (attribute is XmlIgnoreAttribute)
							{
								isSerializable = false;
							}
							if (isSerializable == false) {
								break;
							}
						}
						if (isSerializable)
						{
							SerializeChildNode(Node, newObj, memberInfo, newMemberValue, oldMemberValue);
						}
					}
				}
			}
		}
		/// <summary>
		/// Members whose XmlKey attribute has Key set are never reported as the same, so they are
		/// written even when unchanged. Otherwise reference equality is tried first, which also
		/// covers two nulls, and then Equals. Two boxed 5s are different references but compare
		/// equal, while two array instances with equal contents compare unequal.
		/// </summary>
		private bool IsSameValue(MemberInfo memberInfo, object childObj, object newChildObj) {
			ZALRELIN.Device.XmlKeyAttribute keyAttribute =
				(ZALRELIN.Device.XmlKeyAttribute)System.Attribute.GetCustomAttribute(memberInfo, typeof(ZALRELIN.Device.XmlKeyAttribute), true);
			bool isKey = (keyAttribute != null && keyAttribute.Key);


			if (isKey == false) {
				if (childObj == newChildObj) {
					return true;
				}
				if (childObj != null)
				{
					return childObj.Equals(newChildObj);
				}
				else if (newChildObj != null) {
					return newChildObj.Equals(childObj);
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike the full-serialization overload, there is no DefaultValue check here, so a
		/// changed value equal to its DefaultValue is still written.
		/// </summary>
		private void SerializeChildNode(NSDictionary Node, object obj, MemberInfo memberInfo, object newChildObj, object oldChildObj)
		{
			Type childType = newChildObj.GetType();
			if (IsSameValue(memberInfo, newChildObj, oldChildObj)) {
				return;
			}
			string elementName = String.Empty;
			XmlElementAttribute eleAttribute = (XmlElementAttribute)(System.Attribute.GetCustomAttribute(memberInfo, typeof(XmlElementAttribute), true));
			if (eleAttribute != null)
			{
				elementName = eleAttribute.ElementName;
			}
			else
			{
				XmlArrayAttribute arrAttribute = (XmlArrayAttribute)(System.Attribute.GetCustomAttribute(memberInfo, typeof(XmlArrayAttribute), true));
				if (arrAttribute != null)
				{
					elementName = arrAttribute.ElementName;
				}
			}
			if (string.IsNullOrEmpty(elementName))
			{
				elementName = memberInfo.Name;
			}
			if (childType.IsArray && eleAttribute != null)
			{
				// XmlElement arrays are written in full through the same SerializeArray as full
				// serialization; their items are not compared one by one.
				SerializeArray(Node, memberInfo, newChildObj as Array, elementName);
			}
			else
			{
				SerializeObject(Node, elementName, memberInfo, childType, newChildObj, oldChildObj);
			}
		}
		private void SerializeObject(NSDictionary Node, 
			string elementName, MemberInfo memberInfo, 
			Type childType, object newChildObj, object oldChildObj)
		{
			// There is no byte[] case here: a byte array reaches the IEnumerable branch and
			// becomes an NSArray of its bytes. Scalars and enum names are assigned through the
			// indexer.
			if (childType.IsNested == false && (childType.IsPrimitive || childType == typeof(string) || childType.IsValueType))
			{
				if (childType.IsEnum)
				{
					Node[elementName] = newChildObj.ToString();
				}
				else
				{
					Node[elementName] = newChildObj;
				}
			}
			else if (newChildObj is IEnumerable)
			{
				// A changed collection is rewritten in full as a new NSArray, with no comparison
				// of its items.
				NSArray childEle = new NSArray();
				Node[elementName] = childEle;
				SerializeEnumerable(childEle, memberInfo, (IEnumerable)newChildObj);
			}
			else
			{
				NSDictionary childEle = new NSDictionary();
				Node[elementName] = childEle;
				// Recurses with the new child's runtime type, diffing its members against the old
				// child. If the old child is null, every non-null member of the new one is
				// written.
				SerializeObject(childEle, memberInfo, childType, newChildObj, oldChildObj);
			}
		}
		private void SerializeObject(NSDictionary childEle, MemberInfo memberInfo, Type childType, object newChildObj, object oldChildObj) {
			Serialize(childEle, childType, newChildObj, oldChildObj);
		}

		/// <summary>
		/// Both objects are fully serialized, callbacks included, and only top-level keys are
		/// compared. Keys present only in the old result are not reported.
		/// </summary>
		public NSDictionary GetChanges(object oldObj, object newObj)
		{
			NSDictionary oldNode = new NSDictionary();
			Serialize(oldNode, oldObj);

			NSDictionary newNode = new NSDictionary();
			Serialize(newNode, newObj);

			return CompareDict(oldNode, newNode);
		}
		private NSDictionary CompareDict(NSDictionary olddict, NSDictionary newDict)
		{
			NSDictionary changes = new NSDictionary();
			foreach (KeyValuePair<string, object> kvp in newDict)
			{
				object oldValue = olddict.TryGetValue(kvp.Key, null);
				// object.Equals treats two nulls as equal and otherwise calls the first value's
				// Equals. Numbers and strings therefore match by value, while nested NSDictionary
				// and NSArray values are compared as whole objects, not key by key.
				if (object.Equals(kvp.Value, oldValue) == false) {
					changes.Add(kvp.Key, kvp.Value);
				}
			}
			return changes;
		}
	}

}
