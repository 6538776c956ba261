using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System;
using System.Diagnostics;

namespace ZALRELIN.Serialization
{
	/// <summary>
	/// this serializer consider DataRow as a object, you can easily store and extract it's field and property.
	/// use NonSerializedAttribute to exclude field and property, and use XmlAttributeAttribute to specify column name.
	/// support enum type and array type, enum type will be stored as string value, array type will be treated as binary data.
	/// </summary>
	public sealed class DataSerializer
	{
		/// <summary>
		/// Member-to-column map filled by the Add*Column methods. Each table is mapped afresh, so
		/// one instance serves several tables or types.
		/// </summary>
		private Dictionary<MemberInfo, DataColumn> columns = new Dictionary<MemberInfo, DataColumn>();

		public DataSerializer()
		{ }

		/// <summary>
		/// Deserialize DataRow to list of objects
		/// </summary>
		public List<T> Deserialize<T>(DataTable table)
		{
			Type type = typeof(T);
			FieldInfo[] fieldInfos = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
			PropertyInfo[] propInfos = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
			columns.Clear();
			AddExistColumns(table, fieldInfos);
			AddExistColumns(table, propInfos);
			// T needs a public parameterless constructor. Otherwise constructorInfo is null and
			// Invoke throws.
			var constructorInfo = type.GetConstructor(Type.EmptyTypes);
			List<T> list = new List<T>(table.Rows.Count);
			foreach (DataRow row in table.Rows)
			{
				T obj = (T)constructorInfo.Invoke(null);
				Deserialize(row, obj);
				list.Add(obj);
			}
			return list;
		}

		public object Deserialize(DataRow row, Type objType)
		{
				object obj = CreateObject(objType);
				Deserialize(row, obj);
				return obj;
		}

		private object CreateObject(Type objType)
		{
			return Activator.CreateInstance(objType);
		}

		private void Deserialize(DataRow row, object obj)
		{
			foreach (var kvp in columns)
			{
				var value = row[kvp.Value];
				// Null and DBNull cells leave the member at its constructed default.
				if (value != null && value is DBNull == false)
					SetMemberValue(kvp.Key, obj, value);
			}
			var iee = obj as IDeserializationCallback;
			if (iee != null)
			{
				// The callback receives the source row as its sender.
				iee.OnDeserialization(row);
			}
		}

		private void SetMemberValue(MemberInfo memberInfo, object obj, object value)
		{
			if (memberInfo is FieldInfo)
			{
				FieldInfo field = memberInfo as FieldInfo;
				try
				{
					// Conversion or assignment failures are only traced, so the member keeps its
					// previous value.
					field.SetValue(obj, ConvertValueType(memberInfo, field.FieldType, obj, value));
				}
				catch (Exception x)
				{
					Trace.WriteLine(string.Format("Deserialize {0}.{1} error:",obj.GetType().FullName,memberInfo.Name)+x.Message);
					/**
					 for nullable type like:{System.Nullable`1[System.DateTime]}
					 I don't care about the exception.
					 **/
				}
			}
			else
			{
				PropertyInfo prop = memberInfo as PropertyInfo;
				if (prop != null)
				{
					try
					{
						prop.SetValue(obj, ConvertValueType(memberInfo, prop.PropertyType, obj, value), null);
					}
					catch (Exception x)
					{
						Trace.WriteLine(string.Format("Deserialize {0}.{1} error:",obj.GetType().FullName,memberInfo.Name)+x.Message);
						/**
						 for nullable type like:{System.Nullable`1[System.DateTime]}
						 I don't care about the exception.
						 **/
					}
				}
			}
		}

		private object ConvertValueType(MemberInfo memberInfo, Type dataType, object obj, object value)
		{
			if (dataType == typeof(object))
				return value;
			// Byte arrays are read from Base64 text.
			if (value is string && dataType == typeof(byte[]))
			{
				value = Convert.FromBase64String((string)value);
			}
			else if (dataType.IsEnum)
			{
				if (value is string)
				{
					// Enum names are parsed ignoring case. Numeric values go through ToObject.
					value = Enum.Parse(dataType, (string)value, true);
				}
				else
				{
					value = Enum.ToObject(dataType, value);
				}
			} 
			else if (!dataType.IsGenericType)
			{ //fixbug for nullable type:{System.Nullable`1[System.DateTime]}
				// Generic types, including Nullable<T>, skip ChangeType and are assigned as they
				// are. This can fail and is then caught by the caller.
				value = Convert.ChangeType(value, dataType);
			}
			return value;
		}


		/// <summary>
		/// Serialize list of object to DataTable
		/// </summary>
		public DataTable Serialize<T>(IList<T> dataList)
		{
			DataTable table = new DataTable();
			Type type = typeof(T);
			FieldInfo[] fieldInfos = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
			PropertyInfo[] propInfos = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
			columns.Clear();
			AddNewColumns(table, fieldInfos);
			AddNewColumns(table, propInfos);
			foreach (object obj in dataList)
			{
				DataRow row = table.NewRow();
				Serialize(type, fieldInfos, propInfos, obj, row);
				table.Rows.Add(row);
			}
			return table;
		}

		public DataTable Serialize(object originalData, object currentData, Device.DataItemState itemState)
		{
			DataTable table = new DataTable();
			Type type;
			if (currentData != null)
				type = currentData.GetType();
			else
				type = originalData.GetType();
			FieldInfo[] fieldInfos = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
			PropertyInfo[] propInfos = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
			columns.Clear();
			AddNewColumns(table, fieldInfos);
			AddNewColumns(table, propInfos);
			// The row is added before it is filled. For Delete, the row is accepted first, so
			// row.Delete marks it Deleted instead of discarding a row that was only Added.
			DataRow row = table.NewRow();
			table.Rows.Add(row);
			switch (itemState)
			{
				case Device.DataItemState.Add:
					Serialize(type, fieldInfos, propInfos, currentData, row);
					break;
				case Device.DataItemState.Delete:
					Serialize(type, fieldInfos, propInfos, currentData ?? originalData, row);
					row.AcceptChanges();
					row.Delete();
					break;
				case Device.DataItemState.Update:
					Serialize(type, fieldInfos, propInfos, originalData, row);
					// AcceptChanges makes the original values the row's original version. The edit
					// then records the current values, giving a Modified row that carries both.
					row.AcceptChanges();
					row.BeginEdit();
					Serialize(type, fieldInfos, propInfos, currentData, row);
					row.EndEdit();
					break;
			}
			return table;
		}

		public DataTable Serialize(object originalData, object currentData, Device.DataItemState itemState, DataTable table)
		{
			Type type;
			if (currentData != null)
				type = currentData.GetType();
			else
				type = originalData.GetType();
			FieldInfo[] fieldInfos = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
			PropertyInfo[] propInfos = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
			// Unlike the overload without a table, only members whose columns already exist in the
			// table are mapped.
			columns.Clear();
			AddExistColumns(table, fieldInfos);
			AddExistColumns(table, propInfos);
			DataRow row = table.NewRow();
			table.Rows.Add(row);
			switch (itemState)
			{
				case Device.DataItemState.Add:
					Serialize(type, fieldInfos, propInfos, currentData, row);
					break;
				case Device.DataItemState.Delete:
					Serialize(type, fieldInfos, propInfos, currentData ?? originalData, row);
					row.AcceptChanges();
					row.Delete();
					break;
				case Device.DataItemState.Update:
					Serialize(type, fieldInfos, propInfos, originalData, row);
					row.AcceptChanges();
					row.BeginEdit();
					Serialize(type, fieldInfos, propInfos, currentData, row);
					row.EndEdit();
					break;
			}
			return table;
		}

		/// <summary>
		/// Serialize one object to data table
		/// </summary>
		private void Serialize(Type objType, FieldInfo[] fieldInfos, PropertyInfo[] propInfos, object obj, DataRow row)
		{
			// Only mapped members are written, so NonSerialized members and unmatched columns stay
			// empty. A null value, as of a nullable member, is written as DBNull.
			foreach (var kvp in columns)
			{
				if (kvp.Key is FieldInfo)
				{
					FieldInfo field = kvp.Key as FieldInfo;
					object value = field.GetValue(obj);
					row[kvp.Value] = value ?? DBNull.Value;
				}
				else if (kvp.Key is PropertyInfo)
				{
					PropertyInfo prop = kvp.Key as PropertyInfo;
					object value = prop.GetValue(obj, null);
					row[kvp.Value] = value ?? DBNull.Value;
				}
			}
		}

		private void AddExistColumn(DataTable table, MemberInfo memberInfo)
		{
			// NonSerializedAttribute excludes a member. XmlAttributeAttribute renames its column.
			NonSerializedAttribute nsa = (NonSerializedAttribute)Attribute.GetCustomAttribute(memberInfo, typeof(NonSerializedAttribute), true);
			if (nsa == null)
			{
				XmlAttributeAttribute xaa = (XmlAttributeAttribute)Attribute.GetCustomAttribute(memberInfo, typeof(XmlAttributeAttribute), true);
				string columnName;
				if (xaa != null)
				{
					columnName = xaa.AttributeName;
				}
				else
				{
					columnName = memberInfo.Name;
				}
				var column = table.Columns[columnName];
				if (column != null)
				{
					columns.Add(memberInfo, column);
				}
			}
		}

		private void AddNewColumn(DataTable table, MemberInfo memberInfo, Type dataType)
		{
			NonSerializedAttribute nsa = (NonSerializedAttribute)Attribute.GetCustomAttribute(memberInfo, typeof(NonSerializedAttribute), true);
			if (nsa == null)
			{
				XmlAttributeAttribute xaa = (XmlAttributeAttribute)Attribute.GetCustomAttribute(memberInfo, typeof(XmlAttributeAttribute), true);
				string columnName;
				if (xaa != null)
				{
					columnName = xaa.AttributeName;
				}
				else
				{
					columnName = memberInfo.Name;
				}
				var column = table.Columns[columnName];
				// An existing column with the same name is reused even if its data type differs.
				// A nullable member gets a column of its underlying type.
				if (column == null)
					column = table.Columns.Add(columnName, Nullable.GetUnderlyingType(dataType) ?? dataType);
				columns.Add(memberInfo, column);
			}
		}

		private void AddExistColumns(DataTable table, FieldInfo[] members)
		{
			foreach (var field in members)
			{
				AddExistColumn(table, field);
			}
		}

		private void AddExistColumns(DataTable table, PropertyInfo[] members)
		{
			foreach (var prop in members)
			{
				AddExistColumn(table, prop);
			}
		}


		private void AddNewColumns(DataTable table, FieldInfo[] members)
		{
			foreach (var field in members)
			{
				AddNewColumn(table, field, field.FieldType);
			}
		}

		private void AddNewColumns(DataTable table, PropertyInfo[] members)
		{
			foreach (var prop in members)
			{
				AddNewColumn(table, prop, prop.PropertyType);
			}
		}
	}
}
