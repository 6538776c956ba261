using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Marks the member that identifies an object, so it is written even when it has not changed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class XmlKeyAttribute : Attribute
    {
        public XmlKeyAttribute()
        {
            Key = true;
        }

        public bool Key { get; set; }
    }
}
