using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
  public class DeviceInfoDictionary : Dictionary<string, object>, IDeviceInfoDictionary
  {
    public DeviceInfoDictionary ()
    {}

    /// <summary>
    /// Copies the given entries; a null dictionary throws, and the copy uses the default string
    /// comparer.
    /// </summary>
    public DeviceInfoDictionary (Dictionary<string, object> dict) : base (dict)
    {}

    /// <summary>
    /// Hides the inherited generic enumerator so foreach over this type yields DictionaryEntry
    /// items rather than KeyValuePair, through the dictionary's IDictionary enumerator.
    /// </summary>
    new public IDictionaryEnumerator GetEnumerator()
    {
      return ((IDictionary)this).GetEnumerator();
    }

    ICollection IDeviceInfoDictionary.Keys
    {
      get { return Keys; }
    }

    ICollection IDeviceInfoDictionary.Values
    {
      get { return Values; }
    }

    bool IDeviceInfoDictionary.ContainsKey (string key)
    {
      return ContainsKey (key);
    }

    bool IDeviceInfoDictionary.ContainsValue (object value)
    {
      return ContainsValue (value);
    }

    bool IDeviceInfoDictionary.TryGetValue (string key, out object value)
    {
      return TryGetValue (key, out value);
    }

    /// <summary>
    /// Read-only indexer for the interface view; a missing key throws KeyNotFoundException, so use
    /// TryGetValue when presence is uncertain.
    /// </summary>
    object IDeviceInfoDictionary.this [string key]
    {
      get { return base [key]; }
    }
  }
}
