/*
 * Builds objects from ADO.NET DataTable rows by reflection, matching each public instance field
 * and property to the column with the same name. Deserialize<T> maps rows one to one in table
 * order. The row overload creates the instance and sets fields before properties, and
 * DeserializeDefaultMember converts each non-null cell to the member's type. Failures do not
 * escape per member: missing columns and conversion errors are written to Trace, and that member
 * keeps the value the constructor gave it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using System.Diagnostics;

namespace ZALRELIN.Common.Serialization
{
	public static class DataSerializer
	{
		/// <summary>
		/// Each row goes through the row overload and is cast to T, so an empty table yields an
		/// empty list.
		/// </summary>
		public static IList<T> Deserialize<T>(DataTable table) {
			List<T> list = new List<T>(table.Rows.Count);
			
			foreach(DataRow row in table.Rows) {
				list.Add((T)Deserialize(row, typeof(T)));
			}
			
			return list;
		}
		
		public static object Deserialize(DataRow row, Type objType)
		{
			// objType needs a parameterless constructor. Otherwise CreateInstance throws to the
			// caller, since this step is outside any catch.
			object obj = Activator.CreateInstance(objType);
			FieldInfo[] fields = objType.GetFields(BindingFlags.Public | BindingFlags.Instance);
			PropertyInfo[] properties = objType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
			
			DeserializeMembers(row, obj, fields);
			DeserializeMembers(row, obj, properties);
			
			return obj;
		}
		
		/// <summary>
		/// Returns null for any member that is neither a field nor a property.
		/// </summary>
		static Type GetMemberInfoType(MemberInfo memInfo)
		{
			if (memInfo is FieldInfo)
			{
				return (memInfo as FieldInfo).FieldType;
			}
			else
			if (memInfo is PropertyInfo)
			{
				return (memInfo as PropertyInfo).PropertyType;
			}
			else
				return null;
		}
		
		static void DeserializeMembers(DataRow row, object obj, MemberInfo[] members)
		{
			foreach (MemberInfo memInfo in members)
			{
				// Members marked NonSerialized, including through inherited attributes, are
				// skipped and keep their constructed value.
				NonSerializedAttribute nonSerializeAttribute = (NonSerializedAttribute)Attribute.GetCustomAttribute(memInfo, typeof(NonSerializedAttribute), true);
				if (nonSerializeAttribute == null)
				{
					string serializableName = memInfo.Name;
					
					try
					{
						// The indexer throws ArgumentException when no column has this name, and
						// the catch traces it and moves on, so members without a column are
						// tolerated. A DBNull cell also leaves the member unchanged.
						object rowValue = row[serializableName];
						
						if (rowValue is DBNull == false)
							DeserializeDefaultMember(memInfo, obj, rowValue);
					}
					catch (ArgumentException ex)
					{
						Trace.WriteLine(ex.Message);
					}
				}
			}
		}
		
		static void DeserializeDefaultMember(MemberInfo memberInfo, object obj, object val)
		{
			FieldInfo fieldInfo = memberInfo as FieldInfo;
			if (fieldInfo != null)
			{
				try
				{
					// A string cell bound to a byte[] member is decoded as Base64, so "AQI="
					// becomes {1, 2}. Other array types keep the string as read.
					if ( val is string )
					{
						if ( fieldInfo.FieldType.IsArray )
						{
							Type elemType = null;
							if ( fieldInfo.FieldType == typeof(byte[]) )
							{
								elemType = typeof(byte);
								
							}
							if ( elemType != null )
							{
								val = System.Convert.FromBase64String((string)val);
							}
						}
					}
					// Enums take a name or a number. Generic types such as Nullable<int> bypass
					// ChangeType, so the raw cell value must already match the member type or
					// SetValue throws.
					if ( fieldInfo.FieldType.IsEnum )
						val = val is string ? Enum.Parse(fieldInfo.FieldType, (string)val) : Enum.ToObject(fieldInfo.FieldType, val);
					else if ( fieldInfo.FieldType.IsGenericType == false )
						val = System.Convert.ChangeType(val, fieldInfo.FieldType);
					
					fieldInfo.SetValue(obj, val);
				}
				catch (Exception ex)
				{
					// A conversion or assignment failure is only traced, so one bad cell does not
					// stop the remaining members.
					string errMsg = String.Format("Deserialize {0}.{1} error:", obj.GetType().FullName, memberInfo.Name) + ex.Message;
					Trace.WriteLine(errMsg);
				}
			}
			else
			{
				PropertyInfo propertyInfo = memberInfo as PropertyInfo;
				if (propertyInfo != null)
				{
					try
					{
						if ( val is string )
						{
							if ( propertyInfo.PropertyType.IsArray )
							{
								Type elemType = null;
								
								if ( propertyInfo.PropertyType == typeof(byte[]) )
								{
									elemType = typeof(byte);
									
								}
								
								if ( elemType != null )
								{
									val = System.Convert.FromBase64String((string)val);
								}
							}
						}
						
						// Same conversion as the field branch. For example, the string "42" for an
						// int property passes through ChangeType and is set as 42.
						if ( propertyInfo.PropertyType.IsEnum )
							val = val is string ? Enum.Parse(propertyInfo.PropertyType, (string)val) : Enum.ToObject(propertyInfo.PropertyType, val);
						else if ( propertyInfo.PropertyType.IsGenericType == false )
							val = System.Convert.ChangeType(val, propertyInfo.PropertyType);
						
						propertyInfo.SetValue(obj, val, null);
					}
					catch (Exception ex)
					{
						string errMsg = String.Format("Deserialize {0}.{1} error:", obj.GetType().FullName, memberInfo.Name) + ex.Message;
						Trace.WriteLine(errMsg);
					}
				}
			}
		}
	}
}
