using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace ZALRELIN.Device.Android.Common
{
    /// <summary>
    /// This is a C# implementation of AdbWinApi
    /// </summary>
    public static class AdbWinAPI
    {
        /// <summary>
        /// An ADB device information.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct AdbInterfaceInfo
        {
            /// <summary>
            /// The field order and Unicode CharSet have to match the native struct layout, because
            /// AdbNextInterface writes into it directly.
            /// </summary>
            public Guid class_id;        /// The device interface class GUID.
            public int flags;            /// Flags associated with this device interface.
            /// <summary>
            /// Inline, fixed-size character buffer for the device name. The size passed to
            /// AdbNextInterface has to be the marshalled size of the whole struct, taken for
            /// example from Marshal.SizeOf.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1014)]
            public string device_name;    /// Device name.
        }

        /// <summary>
        /// USB device descriptor.
        /// </summary>
        public struct USB_DEVICE_DESCRIPTOR
        {
            /// <summary>
            /// These fields follow the USB descriptor order. With default sequential layout the
            /// ushort fields are aligned to two bytes, so the marshalled size comes out larger than
            /// the packed wire descriptor. Keep the fields as they are, because the native side
            /// fills the struct.
            /// </summary>
            public byte bLength;
            public byte bDescriptorType;
            public ushort bcdUSB;
            public byte bDeviceClass;
            public byte bDeviceSubClass;
            public byte bDeviceProtocol;
            public byte bMaxPacketSize0;
            public ushort idVendor;
            public ushort idProduct;
            public ushort bcdDevice;
            public byte iManufacturer;
            public byte iProduct;
            public byte iSerialNumber;
            public byte bNumConfigurations;
        }

        /// <summary>
        /// USB interface descriptor.
        /// </summary>
        public struct USB_INTERFACE_DESCRIPTOR
        {
            /// <summary>
            /// Every field is a byte, so there is no padding and the layout matches the nine-byte
            /// wire descriptor.
            /// </summary>
            public byte bLength;
            public byte bDescriptorType;
            public byte bInterfaceNumber;
            public byte bAlternateSetting;
            public byte bNumEndpoints;
            public byte bInterfaceClass;
            public byte bInterfaceSubClass;
            public byte bInterfaceProtocol;
            public byte iInterface;
        }

        /// <summary>
        /// USB configuration descriptor.
        /// </summary>
        public struct USB_CONFIGURATION_DESCRIPTOR
        {
            /// <summary>
            /// The ushort wTotalLength sits at offset 2, so aligning it needs no padding before it.
            /// </summary>
            public byte bLength;
            public byte bDescriptorType;
            public ushort wTotalLength;
            public byte bNumInterfaces;
            public byte bConfigurationValue;
            public byte iConfiguration;
            public byte bmAttributes;
            public byte MaxPower;
        }

        /// <summary>
        /// Default name of the Android ADB driver DLL.
        /// </summary>
        private const string AdbWinApiDll = "AdbWinApi.dll";

        /// <summary>
        /// Device interface GUID for ADB.
        /// </summary>
        public static readonly Guid AndroidUSBClassId = ZALRELIN.Common.NativeMethods.AndroidUSBClassId;

        /// <summary>
        /// Device interface GUID for Fastboot.
        ///  Some old Fastboot drivers do not use this GUID, and it may be better
        /// not to specify a GUID, and let Windows to choose appropriate one for
        /// Fastboot device when search device for Android Fastboot interface.
        /// </summary>
        public static readonly Guid AndroidWinUSBClassId = ZALRELIN.Common.NativeMethods.AndroidWinUSBClassId;
    
        /// <summary>
        /// Enumerates available ADB interfaces.
        /// </summary>
        /// <param name="class_id">GUID for device interface.</param>
        /// <param name="exclude_not_present">0: Enumerate only Android device interfaces that are available right now. 1: Enumerate all device interfaces ever occupied by Android devices.</param>
        /// <param name="exclude_removed">0: Enumerate all available Android interfaces. 1: Enumerate only currently connected interfaces.</param>
        /// <param name="active_only">0:enumerate all, 1: interfaces only active</param>
        /// <returns>Enum handle, or NULL on failure. Note that it's caller's responsibility to call AdbCloseHandle for handle returned from this routine when handle is no longer needed.</returns>
        [DllImport(AdbWinApiDll, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AdbEnumInterfaces(Guid class_id, bool exclude_not_present, bool exclude_removed, bool active_only);
        
        /// <summary>
        /// Enumerates next ADB interface.
        /// </summary>
        /// <param name="adb_handle">
        /// ADB interface enumerator initialized with AdbEnumInterfaces routine.</param>
        /// <param name="info">
        /// Upon success contains enumerated interface information.
        /// </param>
        /// <param name="size">
        /// Must contain size of AdbInterfaceInfo structure pointed to by info parameter when this method is called.
        /// Upon return this method sets in variable pointed to by this parameter size of AdbInterfaceInfo structure actually used.
        /// </param>
        /// <returns>TRUE on success, or FALSE on failure. GetLastError provides error code on failure.
        /// ERROR_INSUFFICIENT_BUFFER error code means that size of AdbInterfaceInfo is inadequate. In this case, *size parameter is
        ///  updated with expected size.
        /// ERROR_NO_MORE_ITEMS error code means that there are no more items in the enumerator.</returns>
        [DllImport(AdbWinApiDll, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool AdbNextInterface(IntPtr adb_handle, ref AdbInterfaceInfo info, ref int size);

        /// <summary>
        /// Enumerates next ADB interface.
        /// </summary>
        /// <param name="adb_handle">
        /// ADB interface enumerator initialized with AdbEnumInterfaces routine.</param>
        /// <param name="buffer">
        /// Buffer Allocated buffer to copy information to.
        /// </param>
        /// <param name="size">
        /// Must contain size of AdbInterfaceInfo structure pointed to by info parameter when this method is called.
        /// Upon return this method sets in variable pointed to by this parameter size of AdbInterfaceInfo structure actually used.
        /// </param>
        /// <returns>TRUE on success, or FALSE on failure. GetLastError provides error code on failure.
        /// ERROR_INSUFFICIENT_BUFFER error code means that size of AdbInterfaceInfo is inadequate. In this case, *size parameter is
        ///  updated with expected size.
        /// ERROR_NO_MORE_ITEMS error code means that there are no more items in the enumerator.</returns>
        [DllImport(AdbWinApiDll, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool AdbNextInterface(IntPtr adb_handle, IntPtr buffer, ref int size);
        /// <summary>
        /// Terminates enumeration process on ADB interface.
        /// Note: Clears error left from premature enumeration termination.
        /// This method will fail if trying to reset an enum handle obtained from AdbEnumIn1terfaces().
        /// </summary>
        /// <param name="adb_handle">From AdbEnumInterfaces routine.</param>
        /// <returns>TRUE on success, or FALSE on failure. GetLastError provides error code on failure.</returns>
        [DllImport(AdbWinApiDll, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool AdbResetInterfaceEnum(IntPtr adb_handle);

        /// <summary>
        /// Gets serial number for an ADB interface.
        /// </summary>
        /// <param name="adb_interface">A valid ADB interface handle.</param>
        /// <param name="buffer">
        /// A buffer to save serial number to. This parameter can be NULL if buffer char size is unknown yet. In this case the call will
        /// overwrite buffer_char_size parameter with buffer size necessary to contain interface serial number. This parameter is a
        /// string that contains zero terminated Unicode or ANSI string for serial number. The format for the serial number
        /// is VendorID Pid ProductID Iid InterfaceID PortNumber [Device Serial Number]. The serial number always begins and ends in
        /// zero.</param>
        /// <param name="buffer_char_size">
        /// Must contain buffer size in bytes (not in characters) when this method is called. Upon return from this method contains number of
        /// bytes (not characters) actually used in the buffer.</param>
        /// <param name="ansi">
        /// If 1 serial number should be returned in ANSI format. If 0 serial number should be returned in Unicode format.
        /// </param>
        /// <returns>
        ///TRUE on success, or FALSE on failure. GetLastError provides error code on failure.ERROR_INSUFFICIENT_BUFFER error code
        ///means that size of provided buffer is inadequate. In this case, *buffer_char_size parameter is updated with required buffer size.
        /// </returns>
        [DllImport(AdbWinApiDll, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool AdbGetSerialNumber(IntPtr adb_interface, [Out] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder buffer, ref int buffer_char_size, bool ansi);

        /// <summary>
        /// Gets serial number for an ADB interface.
        /// </summary>
        /// <param name="adb_interface">A valid ADB interface handle.</param>
        /// <param name="buffer">
        /// A buffer to save serial number to. This parameter can be NULL if buffer char size is unknown yet. 
        /// In this case the call will overwrite buffer_char_size parameter with buffer size necessary to contain interface serial number.</param>
        /// <param name="buffer_char_size">
        /// Must contain buffer size in bytes (not in characters) when this method is called. Upon return from this method contains number of bytes
        /// (not characters) actually used in the buffer.</param>
        /// <returns>TRUE on success, or FALSE on failure. GetLastError provides error code on failure.
        /// ERROR_INSUFFICIENT_BUFFER error code means that size of provided buffer is inadequate. In this case, *buffer_char_size parameter
        ///is updated with required buffer size.</returns>
        [DllImport(AdbWinApiDll, EntryPoint = "AdbGetSerialNumber", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool AdbGetSerialNumberAnsi(IntPtr adb_interface, [Out] [MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer, ref int buffer_char_size, bool ansi);

        /// <summary>
        /// Gets display name for an ADB interface.
        /// </summary>
        /// <param name="adb_interface">A valid ADB interface handle.</param>
        /// <param name="buffer">A buffer to save interface display name to. The name is a zero terminated regular ASCII string.</param>
        /// <param name="buffer_char_size">Must contain buffer size in bytes (not in characters) when this method is called. Upon
        ///return from this method contains number of bytes (not characters) actually used in the buffer.</param>
        /// <param name="ansi">If 1 serial number should be returned in ANSI format. If 0 serial number should be returned in Unicode format.</param>
        /// <returns>TRUE on success, or FALSE on failure. GetLastError provides error code on failure.
        ///ERROR_INSUFFICIENT_BUFFER error code means that size of provided buffer is inadequate. In this case, *buffer_char_size parameter
        ///is updated with required buffer size.</returns>
        [DllImport(AdbWinApiDll, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool AdbGetInterfaceName(IntPtr adb_interface, [Out] [MarshalAs(UnmanagedType.LPWStr)] StringBuilder buffer, ref int buffer_char_size, bool ansi);

        /// <summary>
        /// Gets USB descriptor for an ADB interface.
        /// </summary>
        /// <param name="adb_interface">A valid ADB interface handle.</param>
        /// <param name="desc">Upon success contains USB device descriptor for the interface.</param>
        /// <returns>TRUE on success, or FALSE on failure. GetLastError provides error code on failure.</returns>
        [DllImport(AdbWinApiDll, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool AdbGetUsbDeviceDescriptor(IntPtr adb_interface, ref USB_DEVICE_DESCRIPTOR desc);

        /// <summary>
        /// Gets USB interface descriptor for an ADB interface.
        /// </summary>
        /// <param name="adb_interface">A valid ADB interface handle.</param>
        ///<param name="desc">Upon success contains USB interface descriptor for the interface.</param>
        /// <returns>TRUE on success, or FALSE on failure. GetLastError provides error code on failure.</returns>
        [DllImport(AdbWinApiDll, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool AdbGetUsbInterfaceDescriptor(IntPtr adb_interface, ref USB_INTERFACE_DESCRIPTOR desc);

        /// <summary>
        /// Gets USB configuration descriptor for an ADB interface.
        /// </summary>
        /// <param name="adb_interface">A valid ADB interface handle.</param>
        /// <param name="desc">Upon success contains USB configuration descriptor for the interface.</param>
        /// <returns>TRUE on success, or FALSE on failure. GetLastError provides error code on failure.</returns>
        [DllImport(AdbWinApiDll, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool AdbGetUsbConfigurationDescriptor(IntPtr adb_interface, ref USB_CONFIGURATION_DESCRIPTOR desc);

        /// <summary>
        /// Creates an ADB interface handle (a.k.a. IO handle) for an interface.
        /// </summary>
        /// <param name="interface_name">ADB interface as obtained from AdbEnumInterfaces.</param>
        /// <returns>Created handle, or NULL on failure. Note that it's caller's responsibility to close the returned handle.</returns>
        [DllImport(AdbWinApiDll, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AdbCreateInterfaceByName([MarshalAs(UnmanagedType.LPWStr)] string interface_name);

        /// <summary>
        /// Creates an ADB interface handle (a.k.a. IO handle) for an interface.
        /// </summary>
        /// <param name="class_id">
        /// GUID for class of the interface.</param>
        /// <param name="vendor_id">
        /// Vendor ID of the interface.</param>
        /// <param name="product_id">
        /// Product ID of the interface.</param>
        /// <param name="interface_id">
        /// Interface ID of the interface.</param>
        /// <returns>Created handle, or NULL on failure. 
        /// Note that it's caller's responsibility to close the returned handle, and also, if class_id parameter is NULL guid,
        /// caller should make sure that only one attached interface matches the given Vendor, Product, and Interface IDs.
        /// </returns>
        [DllImport(AdbWinApiDll, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AdbCreateInterface(Guid class_id, ushort vendor_id, ushort product_id, byte interface_id);

        /// <summary>
        /// Closes previously open handle.
        /// </summary>
        /// <param name="adb_handle">A valid ADB handle: object enumerator, or interface.</param>
        /// <returns>TRUE on success, or FALSE on failure. GetLastError provides error code on failure.</returns>
        [DllImport(AdbWinApiDll, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool AdbCloseHandle(IntPtr adb_handle);
    }
}
