/*
 * Holds what is known about one phone. Most descriptive fields are strings in a shared dictionary,
 * read through GetDictString, while platform, OS version, icons and screen size also keep backing
 * fields. Each instance owns a DeviceNodeInfo, created from the id at construction, and Id, PSN,
 * the custom-name lookups and the interface searches all go through it. The interface searches
 * take a class/subclass/protocol triple chosen by platform and test the node itself. If the node
 * does not match, they refresh its Children, search them, and fall back to class GUID matches.
 * DisplayName builds one label from the custom name, brand or manufacturer, model and alias.
 */
using System;
using System.Drawing;

using ZALRELIN.Common;

using ZALRELIN.DeviceDetect;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device
{
    public class DeviceInfo : IDeviceInfo, IMobileReadSync
    {
        

        #region Variables
        /// <summary>
        /// Created once by CreateDeviceNode in the constructor and not replaced in this class. Most
        /// members dereference it without a null check; only Id tests it.
        /// </summary>
        private DeviceNodeInfo deviceNode;
        /// <summary>
        /// Device Node
        /// </summary>
        IDeviceNodeInfo IDeviceInfo.DeviceNode
        {
            get { return deviceNode; }
        }

        /// <summary>
        /// Device Node
        /// </summary>
        public DeviceNodeInfo DeviceNode
        {
            get { return deviceNode; }
        }

        /// <summary>
        /// Backing store for most string properties. The keys are spelled as written in each
        /// accessor (for example "BootLoader" and "BaseBand"), so any other reader must use the
        /// same spelling.
        /// </summary>
        protected DeviceInfoDictionary dict = new DeviceInfoDictionary();
        public IDeviceInfoDictionary DeviceInfoDict
        {
            get { return dict; }
        }

        /// <summary>
        /// Whenever a node exists, its id is returned even if that id is empty. IMEI, then
        /// WiFiAddress, then empty are used only when deviceNode is null, and the setter does
        /// nothing in that case.
        /// </summary>
        public string Id
        {
            get
            {
                if (deviceNode != null)
                {
                    return deviceNode.Id;
                }
                if (!string.IsNullOrEmpty(IMEI))
                {
                    return IMEI;
                }
                if (!string.IsNullOrEmpty(WiFiAddress))
                {
                    return WiFiAddress;
                }
                return string.Empty;
            }
            set
            {
                if (deviceNode != null)
                {
                    deviceNode.Id = value;
                }
            }
        }

        /// <summary>
        /// Kept in the dictionary and separate from psn; LoadBaseInfo writes both from the same
        /// source value.
        /// </summary>
        public virtual string SerialNumber
        {
            get
            {
                return GetDictString("SerialNumber", string.Empty);
            }
            set
            {
                dict["SerialNumber"] = value;
            }
        }

        private string psn;
        /// <summary>
        /// The getter first calls the virtual FixPSN(false), which a subclass can override to fill
        /// psn before it is returned. The setter also writes the node's SerialNumber, so the node
        /// must exist.
        /// </summary>
        public virtual string PSN
        {
            get
            {
                FixPSN(false);
                return psn;
            }
            protected set
            {
                psn = value;
                deviceNode.SerialNumber = value;
            }
        }

        private String osversion = string.Empty;
        /// <summary>
        /// Starts as an empty Version (0.0) and can only be replaced through the protected setter
        /// of OSVersionCode.
        /// </summary>
        private Version osVersionCode = new Version();
        #endregion

        #region Variable
        private string smallicon = null;
        private string largeicon = null;

        private MobilePlatformID osplatform = MobilePlatformID.Unknown;
        private Size screenSize = new Size();
        #endregion

        #region Constructor

        /// <summary>
        /// Both CreateDeviceNode and InitDict are virtual and run here, before any derived
        /// constructor body, so overrides must not depend on fields that a derived constructor
        /// sets. The node is built first, so InitDict can already use it.
        /// </summary>
        public DeviceInfo(string id)
        {
            this.deviceNode = CreateDeviceNode(id);
            
            
            InitDict();
        }

        /// <summary>
        /// The node comes from baseInfo.Id; LoadBaseInfo then copies only the fields that carry a
        /// value.
        /// </summary>
        public DeviceInfo(DeviceBaseInfo baseInfo)
            : this(baseInfo.Id)
        {
            LoadBaseInfo(baseInfo);
        }

        /// <summary>
        /// Used for a phone reached over the network: it has no USB node id, so Id falls back to
        /// IMEI and then to ipAddress. Manufacturer and the platform are set before Model because
        /// the Model setter strips a leading Brand or Manufacturer on Android.
        /// </summary>
        public DeviceInfo(string ipAddress, string manufacturer, string model, string IMEI, MobilePlatformID platform)
            : this(string.Empty)
        {
            this.WiFiAddress = ipAddress;
            this.Manufacturer = manufacturer;
            this.Brand = manufacturer;
            this.OSPlatform = platform;
            this.Model = model;
            this.IMEI = IMEI;
            isUnknown = false;
        }

        /// <summary>
        /// Hook for subclasses that need a DeviceNodeInfo subtype; it is called once from the
        /// constructor.
        /// </summary>
        protected virtual DeviceNodeInfo CreateDeviceNode(string id)
        {
            return new DeviceNodeInfo(id);
        }

        /// <summary>
        /// Empty hook that subclasses can use to seed dict right after the node exists.
        /// </summary>
        protected virtual void InitDict()
        {
        }
        #endregion

        #region Update
        /// <summary>
        /// Empty or Unknown source values leave the current ones in place. Alias is copied only if
        /// this object has none, and psn plus SerialNumber only if psn is still empty. isUnknown is
        /// always overwritten. Model is assigned before OSPlatform, so the Model setter's Android
        /// trimming uses the platform as it was before this call. The validation block below
        /// repeats the prefix trimming for every platform and ignores case.
        /// </summary>
        public virtual void LoadBaseInfo(DeviceBaseInfo baseInfo)
        {
            if (!string.IsNullOrEmpty(baseInfo.Manufacturer)) Manufacturer = baseInfo.Manufacturer;
            if (!string.IsNullOrEmpty(baseInfo.Brand)) Brand = baseInfo.Brand;
            if (!string.IsNullOrEmpty(baseInfo.Model)) Model = baseInfo.Model;
            if (baseInfo.OSPlatform != MobilePlatformID.Unknown) OSPlatform = baseInfo.OSPlatform;
            if (!string.IsNullOrEmpty(baseInfo.SmallIcon)) SmallIcon = baseInfo.SmallIcon;
            if (!string.IsNullOrEmpty(baseInfo.LargeIcon)) LargeIcon = baseInfo.LargeIcon;
            if (string.IsNullOrEmpty(this.Alias)) Alias = baseInfo.Alias;
            if (string.IsNullOrEmpty(psn))
            {
                psn = baseInfo.SerialNumber;
                SerialNumber = baseInfo.SerialNumber;
            }
            isUnknown = baseInfo.IsUnknown;

            // validate Model
            string m = Model;
            if (!string.IsNullOrEmpty(m))
            {
                string b = Brand;
                // Example: Brand "Samsung" and Model "SAMSUNG SM-G900" give "SM-G900". A
                // Manufacturer prefix is then checked on the already shortened value.
                if (!string.IsNullOrEmpty(b) && m.StartsWith(b, StringComparison.CurrentCultureIgnoreCase))
                {
                    m = m.Substring(b.Length).Trim();
                }
                string c = Manufacturer;
                if (!string.IsNullOrEmpty(c) && m.StartsWith(c, StringComparison.CurrentCultureIgnoreCase))
                {
                    m = m.Substring(c.Length).Trim();
                }
                Model = m;
            }

        }
        #endregion

        #region Expect Interface Id
        /// <summary>
        /// Android, iOS and Windows Phone each produce a fixed triple and Guid.Empty, and the
        /// method returns true. Any other platform gets zeros and false, which makes
        /// FindExpectInterface skip straight to the class GUID fallback.
        /// </summary>
        public virtual bool GetExpectInterfaceCompat(
            out Guid classGuid, out int classId, out int subClassId, out int protId)
        {
            switch (osplatform)
            {
                case MobilePlatformID.Android:
                    classGuid = Guid.Empty;
                    classId = 255;
                    subClassId = 66;
                    protId = 1;
                    return true;
                case MobilePlatformID.iOS:
                    classGuid = Guid.Empty;
                    classId = 6;
                    subClassId = 1;
                    protId = 1;
                    return true;
                case MobilePlatformID.WindowsPhone:
                    classId = 2;
                    subClassId = 11;
                    protId = 1;
                    classGuid = Guid.Empty;
                    return true;
                default:
                    classId = 0;
                    subClassId = 0;
                    protId = 0;
                    classGuid = Guid.Empty;
                    return false;
            }
        }

        public virtual bool IsCompatible(IDeviceNodeInfo node, Guid gclass, int classId, int subClassId, int protId)
        {
            return node.IsCompatible(gclass, classId, subClassId, protId);
        }

        /// <summary>
        /// With the base GetExpectInterfaceCompat the GUID is always empty, so the iOS GUID branch
        /// is reached only when an override supplies a GUID. Otherwise the node itself is tested
        /// against the triple first, and then the refreshed children are tested. If nothing is
        /// found, the Android class GUIDs are tried as a fallback.
        /// </summary>
        public IDeviceNodeInfo FindExpectInterface()
        {
            IDeviceNodeInfo node = null;
            Guid gcls;
            int iCls, iSubCls, iProt;
            if (GetExpectInterfaceCompat(out gcls, out iCls, out iSubCls, out iProt))
            {
                if (osplatform == MobilePlatformID.iOS && gcls.CompareTo(Guid.Empty) != 0)
                {
                    if (IsCompatible(deviceNode, gcls, iCls, iSubCls, iProt))
                    {
                        return deviceNode;
                    }
                    else
                    {
                        // Update rebuilds the child list from the device tree before searching, so
                        // the search sees the current children rather than those read at an
                        // earlier access.
                        deviceNode.Children.Update();
                        node = deviceNode.Children.Find(gcls, iCls, iSubCls, iProt);
                    }
                }
                else if (deviceNode.IsCompatible(iCls, iSubCls, iProt))
                {
                    return deviceNode;
                }
                else
                {
                    deviceNode.Children.Update();
                    node = deviceNode.Children.Find(iCls, iSubCls, iProt);
                }
            }
            // Reached when the platform has no triple or no node matched. The WinUSB class GUID is
            // tried before the plain Android USB one.
            if (null == node)
            {
                node = FindNodeByClassId(NativeMethods.AndroidWinUSBClassId);
                if (null == node)
                {
                    node = FindNodeByClassId(NativeMethods.AndroidUSBClassId);
                }
                // A node found by GUID is kept only if both its class and subclass ids are zero;
                // any non-zero value discards it and null is returned.
                if (null != node
                    && (node.ClassId != 0 || node.SubClassId != 0))
                {
                    node = null;
                }
            }
            return node;
        }
        

        /// <summary>
        /// Matches only on class GUID. Android tries four GUIDs in a fixed order and the first hit
        /// wins; iOS tries one GUID; every other platform returns null.
        /// </summary>
        public IDeviceNodeInfo FindExpectInterfaceByClass()
        {
            IDeviceNodeInfo node = null;
            switch (OSPlatform)
            {
                case MobilePlatformID.Android:
                    {
                        node = FindNodeByClassId(NativeMethods.AndroidWinUSBClassId);
                        if (null == node)
                        {
                            node = FindNodeByClassId(NativeMethods.AndroidUSBClassId);
                        }
                        if (null == node)
                        {
                            node = FindNodeByClassId(NativeMethods.MotoAndroidUsbDeviceClassId);
                        }
                        if (null == node)
                        {
                            node = FindNodeByClassId(NativeMethods.SonyAndroidUsbDeviceClassId);
                        }
                    }
                    break;
                case MobilePlatformID.iOS:
                    {
                        node = FindNodeByClassId(NativeMethods.IOSUSBClassId);
                    }
                    break;
            }
            return node;
        }

        /// <summary>
        /// Tests this device's own node before its children. Unlike FindExpectInterface, it does
        /// not call Children.Update, so it searches the list as last loaded, which is built on
        /// first access of Children.
        /// </summary>
        private IDeviceNodeInfo FindNodeByClassId(Guid classGuid)
        {
            if (deviceNode.ClassGuid == classGuid)
            {
                return deviceNode;
            }
            return deviceNode.Children.Find(classGuid);
        }

        /// <summary>
        /// Returns the status of the expected interface when one is found. If the platform defines
        /// a triple but no interface was found, the result is Empty. Otherwise it is the status of
        /// the device node itself.
        /// </summary>
        public DeviceNodeStatus ExpectInterfaceStatus
        {
            get
            {
                IDeviceNodeInfo node = FindExpectInterface();
                if (null != node)
                {
                    return node.Status;
                }
                Guid gcls;
                int iCls, iSubCls, iProt;
                if (GetExpectInterfaceCompat(out gcls, out iCls, out iSubCls, out iProt))
                {
                    return DeviceNodeStatus.Empty;
                }
                return deviceNode.Status;
                          
            }
        }
        #endregion

        #region Implements

        /// <summary>
        /// This method is suitable for mounted storage device.
        /// </summary>
        public virtual void FixPSN(bool byConnect)
        {
        }

        /// <summary>
        /// The base returns null instead of a task, so callers must handle a null result;
        /// subclasses that load data override this and report through OnLoaded.
        /// </summary>
        public virtual IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            return null;
        }
        #endregion

        #region Event method
        /// <summary>
        /// The handler is copied to a local before the null check, so an unsubscribe between the
        /// check and the call cannot leave a null delegate to invoke.
        /// </summary>
        protected virtual void OnLoaded(SyncCompletedEventArgs e)
        {
            SyncCompletedHandler handler = Loaded;
            if (null != handler)
            {
                handler(this, e);
            }
        }

        protected virtual void OnChanged(EventArgs e)
        {
            EventHandler handler = Changed;
            if (null != handler)
            {
                handler(this, e);
            }
        }

        protected virtual void OnBatteryNotification(BatteryNotifyEventArgs e)
        {
            BatteryNotifyEventHandler handler = BatteryNotification;
            if (null != handler)
            {
                handler(this, e);
            }
        }
        #endregion
    

        #region IDeviceInfo 成员

        /// <summary>
        /// A non-blank CustomName is used as is. Otherwise the label is brand (or manufacturer)
        /// plus model, with any matching prefix removed first. Example: Brand "Moto" and Model
        /// "Moto G" trim to "G", which gives "Moto G". Any exception is swallowed, and an empty
        /// result becomes "Unknown Device".
        /// </summary>
        public virtual string DisplayName
        {
            get
            {
                string displayName = null;
                try
                {
                    displayName = CustomName;
                    if (null == displayName
                        || string.IsNullOrEmpty(displayName.Trim()))
                    {
                        string model = Model;
                        string brand = Brand;
                        string manufacturer = Manufacturer;
                        string alias = Alias;
                        if (!string.IsNullOrEmpty(model))
                        {
                            // This prefix test is case-sensitive, unlike the later checks. That is
                            // why the later StartsWith calls ignore case.
                            if (!string.IsNullOrEmpty(brand) && model.StartsWith(brand))
                            {
                                model = model.Substring(brand.Length).Trim();
                            }
                            else if (!string.IsNullOrEmpty(manufacturer) && model.StartsWith(manufacturer))
                            {
                                model = model.Substring(manufacturer.Length).Trim();
                            }
                        }
                        if (!string.IsNullOrEmpty(model))
                        {
                            if (!string.IsNullOrEmpty(brand))
                            {
                                if (!model.StartsWith(brand, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    displayName = brand + " " + model;
                                }
                                else
                                {
                                    displayName = model;
                                }
                            }
                            else if (!string.IsNullOrEmpty(manufacturer))
                            {
                                if (!model.StartsWith(manufacturer, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    displayName = manufacturer + " " + model;
                                }
                                else
                                {
                                    displayName = model;
                                }
                            }
                            else
                            {
                                displayName = model;
                            }
                        }
                        // The alias is appended unless the trimmed model starts with it. If model
                        // is empty, displayName is still null here and the result is "(" + alias +
                        // ")", because concatenating null yields an empty string.
                        if (!string.IsNullOrEmpty(alias)
                            && !(null != model && model.StartsWith(alias)))
                        {
                            displayName = displayName + "(" + alias + ")";
                        }
                    }
                }
                catch (Exception)
                { }
                if (string.IsNullOrEmpty(displayName))
                {
                    displayName = "Unknown Device";
                }
                return displayName;
            }
        }

        /// <summary>
        /// Names are looked up in app configuration by IMEI when one is known, otherwise by node
        /// id, otherwise the result is empty.
        /// </summary>
        public virtual string CustomName
        {
            get
            {
                if (!string.IsNullOrEmpty(IMEI))
                {
                    return ZalrelinConfig.AppConfig.DeviceNames.GetDeviceName(IMEI);
                }
                if (!string.IsNullOrEmpty(deviceNode.Id))
                {
                    return ZalrelinConfig.AppConfig.DeviceNames.GetDeviceName(deviceNode.Id);
                }
                return string.Empty;
            }
            set
            {
                // Compared against the current lookup, so setting the same name writes nothing and
                // raises no Changed event. The name is stored under the node id and, when it
                // differs, also under the IMEI, so both lookup keys return the new name.
                if (value != CustomName)
                {
                    if (!string.IsNullOrEmpty(deviceNode.Id))
                    {
                        ZalrelinConfig.AppConfig.DeviceNames.SetDeviceName(deviceNode.Id, value);
                    }
                    if (!string.IsNullOrEmpty(IMEI) && deviceNode.Id != IMEI)
                    {
                        ZalrelinConfig.AppConfig.DeviceNames.SetDeviceName(IMEI, value);
                    }
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public string Manufacturer
        {
            get
            {
                return GetDictString("Manufacturer", string.Empty);
            }
            set
            {
                dict["Manufacturer"] = value;
            }
        }

        public string Brand
        {
            get
            {
                return GetDictString("Brand", string.Empty);
            }
            set
            {
                dict["Brand"] = value;
            }
        }

        public string Model
        {
            get
            {
                return GetDictString("Model", string.Empty);
            }
            // Trimming happens only when the platform is already Android at the time of the set.
            // The test is case-sensitive, and a Brand prefix takes priority over a Manufacturer
            // prefix. Example: Brand "Sony" and value "Sony Xperia" store "Xperia".
            set
            {
                string model = value;
                // Compact Model
                if (MobilePlatformID.Android == osplatform)
                {
                    string brand = Brand;
                    string manufacturer = Manufacturer;
                    if (!string.IsNullOrEmpty(model))
                    {
                        if (!string.IsNullOrEmpty(brand) && model.StartsWith(brand))
                        {
                            model = model.Substring(brand.Length).Trim();
                        }
                        else if (!string.IsNullOrEmpty(manufacturer) && model.StartsWith(manufacturer))
                        {
                            model = model.Substring(manufacturer.Length).Trim();
                        }
                    }
                }           
                dict["Model"] = model;
            }
        }

        public string Alias
        {
            get
            {
                return GetDictString("Alias", string.Empty);
            }
            set
            {
                dict["Alias"] = value;
            }
        }

        public string Carrier
        {
            get
            {

                return GetDictString("Carrier", string.Empty);
            }
            set
            {
                dict["Carrier"] = value;
            }
        }

        public string PhoneNumber
        {
            get
            {

                return GetDictString("PhoneNumber", string.Empty);
            }
            set
            {
                dict["PhoneNumber"] = value;
            }
        }

        public string IMEI
        {
            get
            {
                return GetDictString("IMEI", string.Empty);
            }
            set
            {
                dict["IMEI"] = value;
            }
        }

        public string IMSI
        {
            get
            {
                return GetDictString("IMSI", string.Empty);
            }
            set
            {
                dict["IMSI"] = value;
            }
        }

        public string WiFiAddress
        {
            get
            {                
                return GetDictString("WiFiAddress", string.Empty);
            }
            set
            {
                dict["WiFiAddress"] = value;
            }
        }

        public MobilePlatformID OSPlatform
        {
            get { return osplatform; }
            set { osplatform = value; }
        }

        public string OSVersion
        {
            get { return osversion; }
            // Kept both in the field, which the getter reads, and in the dictionary, so code that
            // reads the dictionary by key sees it too.
            set { osversion = value; dict["OSVersion"] = value; }
        }

        public Version OSVersionCode
        {
            get { return osVersionCode; }
            protected set { osVersionCode = value; }
        }

        public string FirmwareVersion
        {
            get
            {
                return GetDictString("FirmwareVersion", string.Empty);
            }
            set
            {
                dict["FirmwareVersion"] = value;
            }
        }

        public string SmallIcon
        {
            get { return smallicon; }
            set { smallicon = value; }
        }

        public string LargeIcon
        {
            get { return largeicon; }
            set { largeicon = value; }
        }

        /// <summary>
        /// The dictionary copy is the text "{Width}x{Height}", for example "1080x1920", while the
        /// getter returns the Size field.
        /// </summary>
        public Size ScreenSize
        {
            get
            {
                return screenSize;
            }
            set
            {
                screenSize = value;
                dict["ScreenSize"] = string.Format("{0}x{1}", value.Width, value.Height);
            }
        }

        public string Bootloader
        {
            get
            {
                return GetDictString("BootLoader", string.Empty);
            }
            set
            {
                dict["BootLoader"] = value;
            }
        }

        public string Baseband
        {
            get
            {
                return GetDictString("BaseBand", string.Empty);
            }
            set
            {
                dict["BaseBand"] = value;
            }
        }

        public string BatteryLevel
        {
            get
            {
                return GetDictString("BatteryLevel", string.Empty);
            }
            set
            {
                dict["BatteryLevel"] = value;
            }
        }

        /// <summary>
        /// The setter stores the enum value itself; the getter unboxes it through GetDictInt and
        /// yields value 0 when the key is absent.
        /// </summary>
        public BatteryStatus BatteryStatus
        {
            get
            {
                return (BatteryStatus)GetDictInt("BatteryStatus", 0);
            }
            set
            {
                dict["BatteryStatus"] = value;
            }
        }

        public string Language
        {
            get
            {
                return GetDictString("Language", string.Empty);
            }
            set
            {
                dict["Language"] = value;
            }
        }

        public bool HasRoot { get; set; }

        /// <summary>
        /// Starts true. The network constructor clears it, and LoadBaseInfo copies it from the base
        /// info.
        /// </summary>
        private bool isUnknown = true;
        public bool IsUnknown
        {
            get
            {
                return isUnknown;
            }
            set
            {
                isUnknown = value;
            }
        }
        #endregion

        #region IDeviceInfo 成员

        public string Country
        {
            get
            {

                return GetDictString("Country", string.Empty);
            }
            set
            {
                dict["Country"] = value;
            }
        }

        #endregion

        #region IDeviceInfo 成员

        public bool TryGetValue(string key, out object value)
        {
            return dict.TryGetValue(key, out value);
        }

        /// <summary>
        /// The default is used only when the key is missing. A stored null returns null, and a
        /// stored value of another type makes the cast throw InvalidCastException.
        /// </summary>
        public string GetDictString(string key, string def)
        {
            object v;
            if (!dict.TryGetValue(key, out v))
            {
                v = def;
            }
            return (string)v;
        }

        /// <summary>
        /// Same lookup as GetDictString; a stored non-bool value throws on the unboxing cast.
        /// </summary>
        public bool GetDictBool(string key, bool def)
        {
            object v;
            if (!dict.TryGetValue(key, out v))
            {
                v = def;
            }
            return (bool)v;
        }

        /// <summary>
        /// Same lookup as GetDictString; a stored value whose type cannot be unboxed as int throws
        /// on the cast.
        /// </summary>
        public int GetDictInt(string key, int def)
        {
            object v;
            if (!dict.TryGetValue(key, out v))
            {
                v = def;
            }
            return (int)v;
        }
        #endregion

        #region IMobileReadSync 成员
        /// <summary>
        /// Protected and not written in this class; subclasses are expected to update it along with
        /// syncVersion.
        /// </summary>
        protected SyncState syncState;
        public SyncState SyncState
        {
            get { return syncState; }
        }

        protected int syncVersion;
        public int SyncVersion
        {
            get { return syncVersion; }
        }

        /// <summary>
        /// A constant here, whatever the platform or state.
        /// </summary>
        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.ReadAll; }
        }

        private DeviceDriverInstallState driverInstallState;
        public DeviceDriverInstallState DriverInstallState
        {
            get
            {
                return driverInstallState;
            }
            set
            {
                driverInstallState = value;
            }
        }
        #endregion

        #region Event
        /// <summary>
        /// Loaded is raised only through OnLoaded, Changed by the CustomName setter via OnChanged,
        /// and BatteryNotification only through OnBatteryNotification.
        /// </summary>
        public event SyncCompletedHandler Loaded;
        public event EventHandler Changed;
        public event BatteryNotifyEventHandler BatteryNotification;
        #endregion

    }
}
