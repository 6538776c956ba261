using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace System.Windows.WPD
{
    #region WPD structure

    /// <summary>
    /// Structure for WPD's property key. In order to successfully invoke 
    /// its method member, the mem layout in .Net must be kept to 
    /// sequential. We use this structure to get the string value or 
    /// int value of the device
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 4)]
    public struct tagpropertykey 
    {
        /// <summary>
        /// Identifies the property set; with pid it forms the full key, so both fields must keep
        /// this order.
        /// </summary>
        public Guid fmtid;
        /// <summary>
        /// Property index within the set named by fmtid.
        /// </summary>
        public uint pid;
    }

    #endregion

    #region WPD COM class and interface
    /// <summary>
    /// IPortableDevicePropVariantCollection - Represents a collection of any property values.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("89B2E422-4F1B-4316-BCEF-A44AFEA83EB3")]
    [CoClass(typeof(PortableDevicePropVariantCollection))]
    public interface IPortableDevicePropVariantCollection
    {
        /// Return the number of prop variants in the array 
        void GetCount([In] ref uint pcElems);

        /// Get a particular element of the prop variants, based on the index passed in
        /// The index of the item being requested
        /// The propvariant being returned back
        void GetAt(
                [In] uint dwIndex,
                [In] ref PropVariant pValue
                );

        /// Add the given prop variant to the collection.  
        /// The propvariant to add to the collection. You can not stored a propvariant
        /// with the VT_BLOB data structure inside a propvariant collection.
        void Add(
                [In] ref PropVariant pValue
                );

        /// Gets the type of the collection - will always return VT_VARIANT.
        void GetType(
                out ushort pvt
                );

        /// Changes the type of the collection - will always return E_NOT_IMPL.
        void ChangeType(
                [In] ushort vt
                );

        /// Clears the collection.
        void Clear();

        /// Removes the propvariant stored at a specific index.
        void RemoveAt(
                [In] uint dwIndex
                );
    }

    /// <summary>
    /// IPortableDeviceValues - Represents a dictionary of PROPERTYKEY to value key object, which
    /// are used to communicate the values associated with a specific device or object.  These values include 
    /// device properties and object properties
    /// </summary>
    [ComImport]
    [ComConversionLoss]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("6848F6F2-3155-4F86-B6F5-263EEEAB3143")]
    [CoClass(typeof(PortableDeviceValues))]
    public interface IPortableDeviceValues
    {
        /// Returns the count of the properties (i.e. the number of name value pairs that have been added
        /// to this object
        void GetCount(
                [In] ref uint pcelt
                );

        /// <summary>
        /// Key and value are returned through the ref arguments, so callers pass initialized
        /// locals.
        /// </summary>
        void GetAt(
                [In] uint index,
                [In, Out] ref tagpropertykey pKey,
                [In, Out] ref PropVariant pValue
                );

        void SetValue(
                [In] ref tagpropertykey key,
                [In] ref PropVariant pValue
                );

        /// <summary>
        /// PreserveSig hands the HRESULT back as a return value instead of throwing, so a missing
        /// key can be checked without an exception.
        /// </summary>
        [PreserveSig] 
        int GetValue(
                [In] ref tagpropertykey key, 
                out PropVariant pValue
                );

        void SetStringValue(
                [In] ref tagpropertykey key,
                [In, MarshalAs(UnmanagedType.LPWStr)] string Value
                );

        /// <summary>
        /// Returns the HRESULT rather than throwing; pValue is only meaningful when the result
        /// signals success.
        /// </summary>
        [PreserveSig]
        int GetStringValue(
                [In] ref tagpropertykey key,
                [MarshalAs(UnmanagedType.LPWStr)] out string pValue
                );

        void SetUnsignedIntegerValue(
                [In] ref tagpropertykey key,
                [In] uint Value
                );

        void GetUnsignedIntegerValue(
                [In] ref tagpropertykey key,
                out uint pValue
                );

        void SetSignedIntegerValue(
                [In] ref tagpropertykey key,
                [In] int Value
                );

        void GetSignedIntegerValue(
                [In] ref tagpropertykey key,
                out int pValue
                );

        void SetUnsignedLargeIntegerValue(
                [In] ref tagpropertykey key,
                [In] ulong Value
                );

        void GetUnsignedLargeIntegerValue(
                [In] ref tagpropertykey key,
                out ulong pValue
                );

        void SetSignedLargeIntegerValue(
                [In] ref tagpropertykey key,
                [In] long Value
                );

        void GetSignedLargeIntegerValue(
                [In] ref tagpropertykey key,
                out long pValue
                );

        void SetFloatValue(
                [In] ref tagpropertykey key,
                [In] float Value
                );

        void GetFloatValue(
                [In] ref tagpropertykey key,
                out float pValue
                );

        void SetErrorValue(
                [In] ref tagpropertykey key,
                [In, MarshalAs(UnmanagedType.Error)] int Value
                );

        void GetErrorValue(
                [In] ref tagpropertykey key,
                [MarshalAs(UnmanagedType.Error)] out int pValue
                );

        void SetKeyValue(
                 [In] ref tagpropertykey key,
                 [In] ref tagpropertykey Value
                 );

        void GetKeyValue(
                 [In] ref tagpropertykey key,
                 out tagpropertykey pValue
                 );

        /// <summary>
        /// The bool travels as an int over COM; pass 0 for false and nonzero for true.
        /// </summary>
        void SetBoolValue(
                [In] ref tagpropertykey key,
                [In] int Value
                );

        /// <summary>
        /// Returns the HRESULT so an absent key can be tested; the int result is zero for false.
        /// </summary>
        [PreserveSig]
        int GetBoolValue(
                [In] ref tagpropertykey key,
                out int pValue
                );

        void SetIUnknownValue(
                [In] ref tagpropertykey key,
                [In, MarshalAs(UnmanagedType.IUnknown)] object pValue
                );

        void GetIUnknownValue(
                [In] ref tagpropertykey key,
                [MarshalAs(UnmanagedType.IUnknown)] out object ppValue
                );

        void SetGuidValue(
                [In] ref tagpropertykey key,
                [In] ref Guid Value
                );

        void GetGuidValue(
                [In] ref tagpropertykey key,
                out Guid pValue
                );

        /// <summary>
        /// The buffer is passed as a ref to its first byte, so callers pass array[0] and the full
        /// length in cbValue.
        /// </summary>
        void SetBufferValue(
                [In] ref tagpropertykey key,
                [In] ref byte pValue,
                [In] uint cbValue
                );

        /// <summary>
        /// ppValue receives a pointer to native memory; the byte count comes back in pcbValue.
        /// </summary>
        void GetBufferValue(
                [In] ref tagpropertykey key,
                [Out] IntPtr ppValue,
                out uint pcbValue
                );

        void SetIPortableDeviceValuesValue(
                [In] ref tagpropertykey key,
                [In, MarshalAs(UnmanagedType.Interface)] IPortableDeviceValues pValue
                );
         
        void GetIPortableDeviceValuesValue(
                [In] ref tagpropertykey key,
                [MarshalAs(UnmanagedType.Interface)] out IPortableDeviceValues ppValue
                );

        void SetIPortableDevicePropVariantCollectionValue(
                [In] ref tagpropertykey key,
                [In, MarshalAs(UnmanagedType.Interface)] IPortableDevicePropVariantCollection pValue
                );

        void GetIPortableDevicePropVariantCollectionValue(
                [In] ref tagpropertykey key,
                [MarshalAs(UnmanagedType.Interface)] out IPortableDevicePropVariantCollection ppValue
                );

        void SetIPortableDeviceKeyCollectionValue(
                [In] ref tagpropertykey key,
                [In,MarshalAs(UnmanagedType.Interface)] IPortableDeviceKeyCollection pValue
                );

        void GetIPortableDeviceKeyCollectionValue(
                [In] ref tagpropertykey key,
                [MarshalAs(UnmanagedType.Interface)] out IPortableDeviceKeyCollection ppValue
                );

        void SetIPortableDeviceValuesCollectionValue(
                [In] ref tagpropertykey key,
                [In, MarshalAs(UnmanagedType.Interface)] IPortableDeviceValuesCollection pValue
                );

        void GetIPortableDeviceValuesCollectionValue(
                [In] ref tagpropertykey key,
                [MarshalAs(UnmanagedType.Interface)] out IPortableDeviceValuesCollection ppValue
                );

        void RemoveValue(
                [In] ref tagpropertykey key
                );

        /// <summary>
        /// The store is typed as object, so any COM property store interface can be passed without
        /// a separate import.
        /// </summary>
        void CopyValuesFromPropertyStore(
                [In, MarshalAs(UnmanagedType.Interface)] object pStore
                );

        void CopyValuesToPropertyStore(
                [In, MarshalAs(UnmanagedType.Interface)] object pStore
                );

        void Clear();
    }

    /// <summary>
    /// IPortableDeviceValuesCollection - Represents a collection of IPortableDeviceValues.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("6E3F2D79-4E07-48C4-8208-D8C2E5AF4A99")]
    [CoClass(typeof(PortableDeviceValuesCollection))]
    public interface IPortableDeviceValuesCollection
    {
        /// <summary>
        /// Count is written through the ref argument, so start it at zero before the call.
        /// </summary>
        void GetCount(
                [In] ref uint pcElems
                );

        /// <summary>
        /// Each call returns a new interface reference to the element at dwIndex, which must be
        /// below the count.
        /// </summary>
        void GetAt(
                [In] uint dwIndex,
                [MarshalAs(UnmanagedType.Interface)] out IPortableDeviceValues ppValues
                );

        void Add(
                [In, MarshalAs(UnmanagedType.Interface)] IPortableDeviceValues pValues
                );

        void Clear();

        /// <summary>
        /// Removing shifts later elements down, so iterate backwards when removing several.
        /// </summary>
        void RemoveAt(
                [In] uint dwIndex
                );
    }

    /// <summary>
    /// IPortableDeviceManager - Coordinates access to portable devices.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("a1567595-4c2f-4574-a6fa-ecef917b9a40")]
    [CoClass(typeof(PortableDeviceManager))]
    public interface IPortableDeviceManager
    {
        /// Gets the number of WPD portable devices currently on the system.
        /// If this parameter is set to NULL, GetDevices will return the
        /// number of devices currently connected.
        void GetDevices(
                [MarshalAs(UnmanagedType.LPArray)]
                IntPtr[] pPnPDeviceIDs,
                ref int pcPnPDeviceIDs
                );


        /// Refreshes the list of devices on the system.
        void RefreshDeviceList();

        /// Gets the friendly name of a device - may be user editable.
        /// Returns the required buffer size (including space for a null character)
        /// if pDeviceFriendlyName is NULL.
        void GetDeviceFriendlyName(
                [In, MarshalAs(UnmanagedType.LPWStr)] string pszPnPDeviceID,
                StringBuilder pDeviceFriendlyName,
                [In, Out] ref int pcchDeviceFriendlyName
                );

        /// Gets a device description - typically more technical than the friendly name and not editable by the user.
        /// Returns the required buffer size (including space for a null character)
        /// if pDeviceDescription is NULL.
        void GetDeviceDescription(
                [In, MarshalAs(UnmanagedType.LPWStr)] string pszPnPDeviceID,
                StringBuilder pDeviceDescription,
                [In, Out] ref int pcchDeviceDescription
                );

        /// Gets the portable device manufacturer's name.
        /// Returns the required buffer size (including space for a null character)
        /// if pDeviceManufacturer is NULL.
        void GetDeviceManufacturer(
                [In, MarshalAs(UnmanagedType.LPWStr)] string pszPnPDeviceID,
                StringBuilder pDeviceManufacturer,
                [In, Out] ref int pcchDeviceManufacturer
                );


        /// Gets a device-specific device or object property.
        /// If pDevicePropertyName is NULL, this parameter is ignored, since the name is used to retrieve the correct property.
        /// To retrieve the buffer size that's required to hold the array, pass 0 as an initial value and the method will return
        /// the number of bytes in DWORD format.
        void GetDeviceProperty(
                [In, MarshalAs(UnmanagedType.LPWStr)] string pszPnPDeviceID,
                [In, MarshalAs(UnmanagedType.LPWStr)] string pszDevicePropertyName,
                [In, Out] ref byte pData,
                [In, Out] ref uint pcbData,
                [In, Out] ref uint pdwType
                );

        /// Returns a list of private device IDs on the system.
        /// If pPnPDeviceID is null and pcPnPDeviceID is 0, it will return the number of devices in *pcPnPDeviceID.
        void GetPrivateDevices(
                IntPtr[] pPnPDeviceIDs, 
                [In, Out] ref int pcPnPDeviceIDs
                );
    }
    #endregion
}
