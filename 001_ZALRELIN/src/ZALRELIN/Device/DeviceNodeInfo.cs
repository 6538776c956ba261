/*
 * Wraps one device-tree node that is identified by an instance id string. The constructor and
 * ChangeId call Load, which reads serial, VID, PID and the class/subclass/protocol triple through
 * DeviceHelper. Driver key and path are fetched on demand and cached until the next Load, while
 * friendly name, class GUID, status and drives are queried again on every read. The IsCompatible
 * overloads compare either against the cached triple or against the live class GUID, and Children
 * builds a DeviceNodeInfoList for this node on first access.
 */
using System;
using System.Runtime.InteropServices;
using ZALRELIN.Common;
using System.IO;
using System.Management;
using ZALRELIN.Utility;


namespace ZALRELIN.Device
{
    public class DeviceNodeInfo : IDeviceNodeInfo
    {
        #region Variables
        private string id;
        private string serialNumber;
        private string path;
        private string driverKey;
        private string hardwareId;
        private string busDesc;
        private string location;

        private int vid;
        private int pid;
        /// <summary>
        /// Holds the PID value from just before ChangeId assigned a non-zero pid.
        /// </summary>
        private int oldpid;
        #endregion

     
        /// <summary>
        /// The triple defaults to zeros. It is filled by Load from the id, or overwritten by
        /// setDeviceNodeClassId without a reload.
        /// </summary>
        private int classId = 0;
        public int ClassId
        {
            get { return classId; }
        }
        private int subClassId = 0;
        public int SubClassId 
        {
            get { return subClassId; }
        }
        private int protId = 0;
        public int ProtocolId
        {
            get { return protId; }
        }

        #region Constructor
        public DeviceNodeInfo()
            : this(string.Empty)
        { }

        /// <summary>
        /// Load runs here, so a non-empty id causes DeviceHelper queries during construction.
        /// </summary>
        public DeviceNodeInfo(string id)
        {
            this.id = id;
            Load();
        }

        /// <summary>
        /// busDesc is set after Load has run; Load never touches it.
        /// </summary>
        public DeviceNodeInfo(string id, string busDesc)
            : this(id)
        {
            this.busDesc = busDesc;
        }

        

        
        /// <summary>
        /// Replaces the cached triple without reading the device again; DeviceNodeInfoList.Update
        /// uses it to give each child the triple from its own record.
        /// </summary>
        public void setDeviceNodeClassId( int classId, int subClassId, int protId){
            this.classId = classId;
            this.subClassId = subClassId;
            this.protId = protId;
        }
        /// <summary>
        /// VID and PID are parsed as decimal with int.Parse; a value that is not digits throws.
        /// Driver key and path are cleared, so they are read again for the current id. An empty id
        /// also clears the serial but leaves VID, PID and the class triple as they were.
        /// </summary>
        private void Load()
        {
            if (!string.IsNullOrEmpty(id))
            {
                driverKey = string.Empty;
                path = string.Empty;
                serialNumber = DeviceHelper.GetSerialNumber(id);
                // An empty VID leaves the previous vid in place, and the same holds for PID below.
                if(DeviceHelper.GetVid(id) != string.Empty){
                    vid = int.Parse(DeviceHelper.GetVid(id));
                }
                if(DeviceHelper.GetPid(id) != string.Empty){
                    pid = int.Parse(DeviceHelper.GetPid(id));
                }
               // Writes the class, subclass and protocol ids directly into the cached fields.
               DeviceHelper.GetDeviceNodeCompatibleds(id, out classId, out subClassId, out protId);
            }
            else
            {
                serialNumber = string.Empty;
                driverKey = string.Empty;
                path = string.Empty;
            }
        }

        /// <summary>
        /// Equality is case-insensitive on the id when this id is non-empty, and so is the hash.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is IDeviceNodeInfo)
            {
                if (!string.IsNullOrEmpty(this.id))
                {
                    return (string.Compare(this.id, ((IDeviceNodeInfo)obj).Id, true) == 0);
                }
            }
            return (base.Equals(obj));
        }

        /// <summary>
        /// Hashes the id ignoring case, so ids that Equals treats as equal hash alike; an empty id
        /// falls back to reference hashing, as Equals does.
        /// </summary>
        public override int GetHashCode()
        {
            if (!string.IsNullOrEmpty(this.id))
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(this.id);
            }
            return base.GetHashCode();
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.id))
            {
                return this.id;
            }
            return base.ToString();
        }

        /// <summary>
        /// A reload happens only for a non-empty id that differs case-sensitively from the current
        /// one. A non-zero pid then moves the current PID into OldPID and overrides it. Because
        /// Load runs first, OldPID receives the PID parsed from the new id; for example, a new id
        /// carrying 100 and pid 200 leave OldPID 100 and PID 200.
        /// </summary>
        public void ChangeId(string id, int pid)
        {
            if (!string.IsNullOrEmpty(id))
            {
                if (!string.Equals(this.id, id))
                {
                    this.id = id;
                   
                    this.Load();
                }
            }
            if(pid != 0){
                  this.oldpid = this.pid;
                  this.pid = pid;
            }
        }

        /// <summary>
        /// The driver rescan is optional and skipped for an empty id. Load then refreshes the
        /// cached fields, and Children.Update rebuilds the child list; on first access the list is
        /// built twice, once in its constructor and once by this call.
        /// </summary>
        public void Refresh(bool rescan)
        {
            if (rescan)
            {
                if (!string.IsNullOrEmpty(id))
                {
                    DeviceHelper.RescanDrivers(id);
                }
            }
            Load();
             Children.Update();
        }

        public bool ChangeState(DeviceNodeStateChange stateChange)
        {
            return DeviceHelper.ChangeDeviceNodeState(id, stateChange);
        }

        public bool Eject()
        {
            return DeviceHelper.EjectDevice(this);
        }

        #endregion

        #region IDeviceInfo 成员
        public string Id
        {
            get { return id; }
            // Changes the id without calling Load, so serial, VID, PID and the triple keep their
            // old values until Load runs again.
            protected internal set
            {
                this.id = value;
            }
        }

       

        public string SerialNumber
        {
            get { return serialNumber; }
            internal set { serialNumber = value; }
        }

        public string HardwareId
        {
            get { return hardwareId; }
        }

        public IDeviceNodeInfo WpdNode
        {
            get
            {
                 return null;
            }
        }

        public string WpdName
        {
            get
            {
                return string.Empty;
            }
        }

        public string FriendlyName
        {
            get
            {
                return DeviceHelper.GetDeviceNodeFriendlyName(this.id);
            }
        }

        public string Description
        {
            get
            {
                return DeviceHelper.GetDeviceNodeDescription(this.id);
            }
        }

        public string BusDescription
        {
            get
            {
                return busDesc;
            }
        }

        /// <summary>
        /// Cached after the first non-empty result. An empty result is queried again on the next
        /// read, and Load clears the cache.
        /// </summary>
        public string DriverKey
        {
            get
            {
                if (string.IsNullOrEmpty(driverKey))
                {
                    driverKey = DeviceHelper.GetDeviceNodeDriverKey(this.id);
                }
                return driverKey;
            }
        }

        
        /// <summary>
        /// Same caching rule as DriverKey: empty values are re-queried and Load clears the cache.
        /// </summary>
        public string DevicePath
        {
            get
            {
                if(string.IsNullOrEmpty(path)){
                    path = DeviceHelper.GetDeviceNodePath(this.id);
                }
                return path;
            }
        }

        /// <summary>
        /// Queried from the device tree on every access, so each comparison against it costs a
        /// lookup.
        /// </summary>
        public Guid ClassGuid
        {
            get { return DeviceHelper.GetDeviceNodeClassGuid(this.id); }
        }

        public int VID
        {
            get { return vid; }
        }

        public int PID
        {
            get { return pid; }
        }

        public int OldPID
        {
            get { return oldpid; }
            set { oldpid = value; }
        }

        public DriveInfo[] MountDrives
        {
            get { return DeviceHelper.GetChildDiskVolumes(Id); }
        }

        public DriveInfo[] CDROMDrives
        {
            get
            {
                return DeviceHelper.GetChildCDRomVolumes(Id);
            }
        }

        public DeviceNodeStatus Status
        {
            get { return DeviceHelper.GetDeviceNodeStatus(this.id); }
        }

        public DeviceNodeCapacility Capacility
        {
            get { return DeviceHelper.GetDeviceNodeCapacility(this.id); }
        }

        
        /// <summary>
        /// An empty gclass selects a comparison of all three ids against the cached triple. Any
        /// other GUID compares only the live ClassGuid and ignores the three ids.
        /// </summary>
        public virtual bool IsCompatible(System.Guid gclass, int classId, int subClassId, int protId)
        {
            if (gclass.CompareTo(Guid.Empty) == 0)
            {
                return (classId == this.classId) && (subClassId == this.subClassId) && (protId == this.protId);
            }
            else
            {
                return (gclass.CompareTo(Guid.Empty)!=0 && ClassGuid == gclass);
            }
        }

        public bool IsCompatible(int classId, int subClassId, int protId)
        {
            return (classId == this.classId) && (subClassId == this.subClassId) && (protId == this.protId);
        }

        public bool IsCompatible(int classId, int subClassId)
        {
            return (classId == this.classId) && (subClassId == this.subClassId);
        }

        public bool IsCompatible(int classId)
        {
            return (classId == this.classId);
        }

        /// <summary>
        /// Reads the node's compatible id strings afresh on each call and matches them ignoring
        /// case; the cached triple is not used.
        /// </summary>
        public bool IsCompatible(string compatibleId)
        {
            string[] compatibleIDs = DeviceHelper.GetDeviceNodeCompatibleds(this.id);
            foreach (string compatible in compatibleIDs)
            {
                if (string.Compare(compatible, compatibleId, true) == 0)
                { return true; }
            }
            return false;
        }


        /// <summary>
        /// Runs only when the node still resolves to a device instance. It walks the enumerated USB
        /// devices, skips this node's own id, and adopts the first id that IsSame accepts,
        /// reloading from it. The enumeration handle is closed in finally on every path, including
        /// the early return.
        /// </summary>
        public bool Relocate()
        {
            IntPtr pdevinst = DeviceHelper.GetDeviceNodeInst(this.id);
            if (pdevinst != IntPtr.Zero)
            {
                object deviceInfoSet =  DeviceHelper.SetupEnumClassDevs(Guid.Empty,"USB",true);
                if (deviceInfoSet != null)
                {
                    try
                    {
                        DeviceHelper.DeviceInfoData deviceInfoData;
                        while (DeviceHelper.SetupEnumNextDevice(deviceInfoSet, out deviceInfoData))
                        {
                            if (deviceInfoData.InstanceId == this.id)
                            {
                                continue;
                            }
                            if (IsSame(deviceInfoData.InstanceId))
                            {
                                this.id = deviceInfoData.InstanceId;
                                this.Load();
                                return true;
                            }
                        }
                    }
                    finally
                    {
                        DeviceHelper.SetupEnumClose(deviceInfoSet);
                    }
                }
            }
            return false;
        }

        public bool IsSame(string instanceId)
        {
            return  false;
        }
        #endregion

        #region IDeviceInfo 成员


        DeviceNodeInfoList items;
        /// <summary>
        /// Created on first access, and its constructor fills it at once; later refreshes need an
        /// explicit Update or Refresh.
        /// </summary>
        public DeviceNodeInfoList Children
        {
            get
            {
                if (items == null)
                {
                    items = new DeviceNodeInfoList(this);

                }
                return items;
            }
        }

        IDeviceNodeInfoList IDeviceNodeInfo.Children
        {
            get
            {
                return Children;
            }
        }
        #endregion

    }
}
