using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Bit flags, so a platform filter can hold several platforms; Universal holds all of them.
    /// </summary>
    [Flags]
    public enum MobilePlatformID
    {
        Unknown = 0,
        Symbian = 0x01,
        Android = 0x02,
        iOS = 0x04,
        WindowsPhone = 0x08,
        Universal = Symbian | Android | iOS | WindowsPhone
    }
}
