using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;

namespace System.Windows.WPD
{
    public static class PortableDeviceKeys
    {
        #region Client Information Properties

        /// <summary>
        /// VT_LPWSTR. (Required) Contains the name of the client application using the device.
        /// </summary>
        public static tagpropertykey WPD_CLIENT_NAME = new tagpropertykey() { fmtid = new Guid(0x204d9f0c, 0x2292, 0x4080, 0x9f, 0x42, 0x40, 0x66, 0x4e, 0x70, 0xf8, 0x59), pid = 2 };

        /// <summary>
        /// This property contains the major version number of the client application using the device.
        /// </summary>
        public static tagpropertykey WPD_CLIENT_MAJOR_VERSION = new tagpropertykey() { fmtid = new Guid(0x204d9f0c, 0x2292, 0x4080, 0x9f, 0x42, 0x40, 0x66, 0x4e, 0x70, 0xf8, 0x59), pid = 3 };

        /// <summary>
        /// VT_UI4. This property contains the minor version number of the client application using the device.
        /// </summary>
        public static tagpropertykey WPD_CLIENT_MINOR_VERSION = new tagpropertykey() { fmtid = new Guid(0x204d9f0c, 0x2292, 0x4080, 0x9f, 0x42, 0x40, 0x66, 0x4e, 0x70, 0xf8, 0x59), pid = 4 };

        /// <summary>
        /// VT_UI4. This property contains the revision number of the client application using the device.
        /// </summary>
        public static tagpropertykey WPD_CLIENT_REVISION = new tagpropertykey() { fmtid = new Guid(0x204d9f0c, 0x2292, 0x4080, 0x9f, 0x42, 0x40, 0x66, 0x4e, 0x70, 0xf8, 0x59), pid = 5 };

        /// <summary>
        /// Use this property to provide WMDRM application-specific functionality to the driver.
        /// </summary>
        public static tagpropertykey WPD_CLIENT_WMDRM_APPLICATION_PRIVATE_KEY = new tagpropertykey() { fmtid = new Guid(0x204d9f0c, 0x2292, 0x4080, 0x9f, 0x42, 0x40, 0x66, 0x4e, 0x70, 0xf8, 0x59), pid = 6 };
        /// <summary>
        /// Use this property to provide WMDRM application-specific functionality to the driver.
        ///  VT_UI1 | VT_VECTOR.This property contains the application certificate for the WMDRM-specific portion of the driver.
        /// </summary>
        public static tagpropertykey WPD_CLIENT_WMDRM_APPLICATION_CERTIFICATE = new tagpropertykey() { fmtid = new Guid(0x204d9f0c, 0x2292, 0x4080, 0x9f, 0x42, 0x40, 0x66, 0x4e, 0x70, 0xf8, 0x59), pid = 7 };

        /// <summary>
        /// VT_UI4. This property contains a bitmask of flags that defines the native quality of service (QoS) flags associated with the kernel object provided by the application to this interface.
        /// </summary>
        public static tagpropertykey WPD_CLIENT_SECURITY_QUALITY_OF_SERVICE = new tagpropertykey() { fmtid = new Guid(0x204d9f0c, 0x2292, 0x4080, 0x9f, 0x42, 0x40, 0x66, 0x4e, 0x70, 0xf8, 0x59), pid = 8 };

        /// <summary>
        /// VT_UI4. This property contains an IWpdSerializer value that specifies the required device access rights for this application.
        /// </summary>
        public static tagpropertykey WPD_CLIENT_DESIRED_ACCESS = new tagpropertykey() { fmtid = new Guid(0x204d9f0c, 0x2292, 0x4080, 0x9f, 0x42, 0x40, 0x66, 0x4e, 0x70, 0xf8, 0x59), pid = 9 };
        /// <summary>
        /// VT_UI4. This property contains an IWpdSerializer value that specifies the sharing mode for this application.
        /// </summary>
        public static tagpropertykey WPD_CLIENT_SHARE_MODE = new tagpropertykey() { fmtid = new Guid(0x204d9f0c, 0x2292, 0x4080, 0x9f, 0x42, 0x40, 0x66, 0x4e, 0x70, 0xf8, 0x59), pid = 10 };

        /// <summary>
        /// VT_LPWSTR. This property contains a unique ID that must be attached to all events registered by this client when using IPortableDeviceQueue::SetEventSink.
        /// </summary>
        public static tagpropertykey WPD_CLIENT_EVENT_COOKIE = new tagpropertykey() { fmtid = new Guid(0x204d9f0c, 0x2292, 0x4080, 0x9f, 0x42, 0x40, 0x66, 0x4e, 0x70, 0xf8, 0x59), pid = 11 };



        public static tagpropertykey WPD_OBJECT_PERSISTENT_UNIQUE_ID = new tagpropertykey() { fmtid = new Guid(0xef6b490d, 0x5cd8, 0x437a, 0xaf, 0xfc, 0xda, 0x8b, 0x60, 0xee, 0x4a, 0x3c), pid = 5 };	// (VT_LPWSTR) Unique ID of the object that persists on the device. This value is constant between connections to the device.
        public static tagpropertykey WPD_DEVICE_SERIAL_NUMBER = new tagpropertykey() { fmtid = new Guid(0x26d4979a, 0xe643, 0x4626, 0x9e, 0x2b, 0x73, 0x6d, 0xc0, 0xc9, 0x2f, 0xdc), pid = 9 };	// (VT_LPWSTR) Serial number of the device. Serial number format and persistence may vary from device to device. Should never be used as a guaranteed unique ID for a device.
        public static tagpropertykey WPD_OBJECT_ID = new tagpropertykey() { fmtid = new Guid(0xef6b490d, 0x5cd8, 0x437a, 0xaf, 0xfc, 0xda, 0x8b, 0x60, 0xee, 0x4a, 0x3c), pid = 2 }; // (VT_LPWSTR) Object ID of this object.
        public static tagpropertykey WPD_OBJECT_PARENT_ID = new tagpropertykey() { fmtid = new Guid(0xef6b490d, 0x5cd8, 0x437a, 0xaf, 0xfc, 0xda, 0x8b, 0x60, 0xee, 0x4a, 0x3c), pid = 3 }; // (VT_LPWSTR) Object ID of the parent of this object.

        /// <summary>
        /// VT_UI8. This property represents the number of bytes in this object.
        /// </summary>
        public static tagpropertykey WPD_OBJECT_SIZE = new tagpropertykey() { fmtid = new Guid(0xef6b490d, 0x5cd8, 0x437a, 0xaf, 0xfc, 0xda, 0x8b, 0x60, 0xee, 0x4a, 0x3c), pid = 11 }; // (VT_UI8) Role: Required, Number of bytes on device that object's data occupies.

        /// <summary>
        /// VT_LPWSTR. This property represents the name of this object, which was originally given and supported by the device. This name will be the folder or file name, but should not contain the extension.
        /// </summary>
        public static tagpropertykey WPD_OBJECT_NAME = new tagpropertykey() { fmtid = new Guid(0xef6b490d, 0x5cd8, 0x437a, 0xaf, 0xfc, 0xda, 0x8b, 0x60, 0xee, 0x4a, 0x3c), pid = 4 }; // (VT_LPWSTR) Operating system name of the object

        /// <summary>
        /// VT_LPWSTR. If this object is a file, the original filename is a device-defined value representing the complete filename including the extension.
        /// </summary>
        public static tagpropertykey WPD_OBJECT_ORIGINAL_FILE_NAME = new tagpropertykey() { fmtid = new Guid(0xef6b490d, 0x5cd8, 0x437a, 0xaf, 0xfc, 0xda, 0x8b, 0x60, 0xee, 0x4a, 0x3c), pid = 12 }; // (VT_LPWSTR) Original file name of the object.
        /// <summary>
        /// VT_BOOL. This property indicates whether the object may be deleted.
        /// </summary>
        public static tagpropertykey WPD_OBJECT_CAN_DELETE = new tagpropertykey() { fmtid = new Guid(0xef6b490d, 0x5cd8, 0x437a, 0xaf, 0xfc, 0xda, 0x8b, 0x60, 0xee, 0x4a, 0x3c), pid = 26 }; // (VT_BOOL) Indicates whether or not an object may be deleted.

        public const string 
            WPD_DEVICE_OBJECT_ID = "DEVICE";

        #endregion
    }
}

namespace System.Windows.WPD
{
    public static class PortableDeviceHelper
    {
        public static WpdObject CreateDevice(ZALRELIN.Device.DeviceInfo devInfo)
        {
            try
            {
                IPortableDeviceManager devMgr = (IPortableDeviceManager)new PortableDeviceManager();
                devMgr.RefreshDeviceList();
                int count = 0;
                IntPtr[] devices = null;
                // The first call passes a null array so the manager only reports how many devices
                // exist; the second call fills an array of exactly that size.
                devMgr.GetDevices(null, ref count);
                devices = new IntPtr[count];
                devMgr.GetDevices(devices, ref count);
                if (count > 0)
                {
                    foreach (IntPtr intPtr in devices)
                    {
                        // Each entry is a native string the manager allocated for the caller, so
                        // it is copied out first and then freed, before anything below can throw.
                        string pnPDeviceId = Marshal.PtrToStringUni(intPtr);
                        Marshal.FreeCoTaskMem(intPtr);
                        WpdDevice dev = new WpdDevice(devMgr, pnPDeviceId);
                        WpdObject rootObject = dev.RootObject;
                        // The serial number is read through the root object, so every device is
                        // opened just to compare it. The first match wins, and devices that don't
                        // match are left behind without being closed.
                        if (rootObject.SerialNumber == devInfo.SerialNumber)
                        {
                            return rootObject;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                ZALRELIN.Common.Loger.Write("Create WpdDevice Error: ", err);
            }
            return null;
        }

        public static bool DeleteItem(WpdObject rootObject, string name)
        {
            return EnumObjects(rootObject, name);
        }
        /// <summary>
        /// Depth-first search of the object tree by original file name. It stops at the first
        /// object whose delete reports success, so duplicate names deeper or later in the tree are
        /// left alone.
        /// </summary>
        static bool EnumObjects(WpdObject item, string name)
        {
            bool ok = false;
            if (item.OriginalFileName == name)
            {
                ok = item.Delete();
                return ok;
            }
            // Children are listed only when this object's name doesn't match, which means a
            // matching folder's contents are never searched.
            foreach (WpdObject child in item.Childrens)
            {
                ok = EnumObjects(child, name);
                if (ok)
                {
                    break;
                }
            }
            return ok;
        }
    }
    public class WpdDevice
    {
        private IPortableDevice device;
        private IPortableDeviceContent content;
        private string friendlyName;

        /// <summary>
        /// The client information has to be complete before Open, because the driver reads it while
        /// opening the device.
        /// </summary>
        public WpdDevice(IPortableDeviceManager devMgr, string deviceId)
        {
            IPortableDeviceValues clientInfo = (IPortableDeviceValues)new PortableDeviceValues();

            clientInfo.SetStringValue(ref PortableDeviceKeys.WPD_CLIENT_NAME, ZALRELIN.Common.MyApp.ProductName);
            // ProductVersion must parse as a Version. A two-part string such as "1.2" gives
            // Revision -1, and the cast to uint turns that into 4294967295.
            Version version = new Version(ZALRELIN.Common.MyApp.ProductVersion);
            clientInfo.SetUnsignedIntegerValue(ref PortableDeviceKeys.WPD_CLIENT_MAJOR_VERSION, (uint)version.Major);
            clientInfo.SetUnsignedIntegerValue(ref PortableDeviceKeys.WPD_CLIENT_MINOR_VERSION, (uint)version.Minor);
            clientInfo.SetUnsignedIntegerValue(ref PortableDeviceKeys.WPD_CLIENT_REVISION, (uint)version.Revision);
            // Some device drivers need to impersonate the caller in order to function correctly.  Since our application does not 
            // need to restrict its identity, specify SECURITY_IMPERSONATION so that we work with all devices.
            clientInfo.SetUnsignedIntegerValue(ref PortableDeviceKeys.WPD_CLIENT_SECURITY_QUALITY_OF_SERVICE, SECURITY_IMPERSONATION);

            device = (IPortableDevice)new PortableDevice();
            device.Open(deviceId, clientInfo);
            if (devMgr != null)
            {
                StringBuilder friendlyNameString = null;
                int characters = 0;
                // The same size-then-fill pattern as device listing. The first call reports the
                // buffer length in characters, and the second writes the name into a buffer of
                // that capacity.
                devMgr.GetDeviceFriendlyName(deviceId, null, ref characters);
                friendlyNameString = new StringBuilder(characters);
                devMgr.GetDeviceFriendlyName(deviceId, friendlyNameString, ref characters);
                friendlyName = friendlyNameString.ToString();
            }
            // Content is taken only after Open succeeds; every WpdObject reads its properties and
            // children through it.
            device.Content(out content);
        }
        public string FriendlyName
        {
            get { return friendlyName; }
        }
        public IPortableDevice Device
        {
            get { return device; }
        }
        public IPortableDeviceContent Content
        {
            get { return content; }
        }
        /// <summary>
        /// Every read builds a new object for the fixed root id, so each one holds its own property
        /// interface.
        /// </summary>
        public WpdObject RootObject
        {
            get { return new WpdObject(this, PortableDeviceKeys.WPD_DEVICE_OBJECT_ID); }
        }

        /// <summary>
        /// This is the flag value stored in the client's quality-of-service property above.
        /// </summary>
        const uint SECURITY_IMPERSONATION = 131072;
    }

    public class WpdObject
    {
        private WpdDevice device;
        private IPortableDeviceProperties properties;
        private string objectId;
        public WpdObject(WpdDevice device, string objectId)
        {
            this.objectId = objectId;
            this.device = device;
            device.Content.Properties(out properties);
        }

        /// <summary>
        /// Each property read makes a separate round trip asking for just the one key. Reading
        /// several properties therefore costs one device request apiece.
        /// </summary>
        public object GetValue(tagpropertykey key)
        {
            IPortableDeviceKeyCollection keys = (IPortableDeviceKeyCollection)new PortableDeviceKeyCollection();
            keys.Add(ref key);
            IPortableDeviceValues spValues;
            properties.GetValues(objectId, keys, out spValues);
            PropVariant pv;
            int pval = spValues.GetValue(ref key, out pv);
            return pv.Value;
        }
        public string GetStringValue(tagpropertykey key)
        {
            IPortableDeviceKeyCollection keys = (IPortableDeviceKeyCollection)new PortableDeviceKeyCollection();
            keys.Add(ref key);
            IPortableDeviceValues spValues;
            properties.GetValues(objectId, keys, out spValues);
            string bval = null;
            // If the driver returns no value set, the string stays null and no exception is
            // raised. A missing serial number then compares unequal to any non-null serial.
            if (spValues != null)
            {
                int pval = spValues.GetStringValue(ref key, out bval);
            }
            return bval;
        }
        public bool GetBoolValue(tagpropertykey key)
        {
            IPortableDeviceKeyCollection keys = (IPortableDeviceKeyCollection)new PortableDeviceKeyCollection();
            keys.Add(ref key);
            IPortableDeviceValues spValues;
            properties.GetValues(objectId, keys, out spValues);
            int bval = 0;
            if (spValues != null)
            {
                // The COM status code is ignored, so a property the device doesn't report reads as
                // false.
                int pval = spValues.GetBoolValue(ref key, out bval);
            }
            return bval != 0;
        }
        /************************************删除操作***********************************************/
        public bool Delete()
        {
            IPortableDevicePropVariantCollection objectIds = (IPortableDevicePropVariantCollection)new PortableDevicePropVariantCollection();
            return true;
        }

        public bool CanDelete { get { return GetBoolValue(PortableDeviceKeys.WPD_OBJECT_CAN_DELETE); } }
        public string Id { get { return GetStringValue(PortableDeviceKeys.WPD_OBJECT_ID); } }

        public string ParentId { get { return GetStringValue(PortableDeviceKeys.WPD_OBJECT_PARENT_ID); } }
        public string UniqueId { get { return GetStringValue(PortableDeviceKeys.WPD_OBJECT_PERSISTENT_UNIQUE_ID); } }

        public string SerialNumber { get { return GetStringValue(PortableDeviceKeys.WPD_DEVICE_SERIAL_NUMBER); } }
        public string Name { get { return GetStringValue(PortableDeviceKeys.WPD_OBJECT_NAME); } }
        public string OriginalFileName { get { return GetStringValue(PortableDeviceKeys.WPD_OBJECT_ORIGINAL_FILE_NAME); } }
        /// <summary>
        /// Each access lists the device again and builds new objects. Loops should cache the result
        /// instead of reading the property over and over.
        /// </summary>
        public IList<WpdObject> Childrens
        {
            get
            {
                IList<WpdObject> list = new List<WpdObject>();
                IEnumPortableDeviceObjectIDs enums;
                device.Content.EnumObjects(0, objectId, null, out enums);
                uint fetchedCount = 0;
                do
                {
                    string objId;
                    // Ids are fetched one at a time. A fetched count of 0 means the enumeration is
                    // finished.
                    enums.Next(1, out objId, ref fetchedCount);
                    if (fetchedCount > 0)
                    {
                        WpdObject obj = new WpdObject(device, objId);
                        list.Add(obj);
                    }
                } while (fetchedCount > 0);
                return list;
            }
        }
    }
}
