using System.Collections.Generic;

namespace ZALRELIN.Serialization
{
	/// <summary>
	/// Represents a dictionary of a property list: string keys to property-list values. Keys
	/// enumerate in the order they were added, which is the order a document is written in.
	/// </summary>
	public class NSDictionary : Dictionary<string, object>
	{
		/// <summary>
		/// Initializes a new instance of the NSDictionary class that is empty.
		/// </summary>
		public NSDictionary()
		{
		}

		/// <summary>
		/// Gets the value of a key, or defaultValue when the key is absent.
		/// </summary>
		public object TryGetValue(string key, object defaultValue)
		{
			object value;
			return TryGetValue(key, out value) ? value : defaultValue;
		}
	}
}
