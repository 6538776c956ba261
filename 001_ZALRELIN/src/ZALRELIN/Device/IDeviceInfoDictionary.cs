using System.Collections;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Read-only view of a device's properties by name.
    /// </summary>
    public interface IDeviceInfoDictionary
    {
        ICollection Keys { get; }
        ICollection Values { get; }
        bool ContainsKey(string key);
        bool ContainsValue(object value);
        bool TryGetValue(string key, out object value);
        object this[string key] { get; }
    }
}
