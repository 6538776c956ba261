/*
 * Keeps the child nodes of one parent device node. Update rebuilds the list while holding the
 * inner List's SyncRoot: it asks DeviceHelper for the parent's child records, reads each record's
 * class/subclass/protocol triple, and stores a new DeviceNodeInfo carrying that triple. The Find
 * overloads and ToArray take the same lock, and the Find overloads scan in insertion order,
 * returning the first match or null.
 */
using System.Collections.Generic;
using System.Collections;

namespace ZALRELIN.Device
{
    public class DeviceNodeInfoList : IDeviceNodeInfoList, ICollection, IEnumerable
    {
        IDeviceNodeInfo parent;
        public IDeviceNodeInfo Parent
        {
            get { return parent; }
        }
        List<IDeviceNodeInfo> items;

        /// <summary>
        /// Update runs here, so a new list is already filled when the parent's Children getter
        /// returns it.
        /// </summary>
        public DeviceNodeInfoList(IDeviceNodeInfo parent)
        {
            this.parent = parent;
            items = new List<IDeviceNodeInfo>();
            Update();
        }

        public void Update()
        {
            // A null parent leaves the list as it was; an empty child-record result empties it.
            if (null != parent)
            {
                lock (SyncRoot)
                {
                    string strID = parent.Id;
                    Dictionary<string, IDeviceNodeInfo> oldItemsMap = new Dictionary<string, IDeviceNodeInfo>();
                    foreach (IDeviceNodeInfo dni in items)
                    {
                        if (!oldItemsMap.ContainsKey(dni.Id))
                        {
                            oldItemsMap.Add(dni.Id, dni);
                        }
                    }
                    // Every call replaces all entries with new objects. Nodes returned by earlier
                    // Find calls are not part of the rebuilt list and do not change.
                    items.Clear();
                    List<Dictionary<string,object>> carr = DeviceHelper.getChildDeviceNode(strID);
                    foreach(Dictionary<string,object> devinfo in carr){
                        int classid = 0;
                        int subclassid = 0;
                        int protid =0 ;
                        DeviceHelper.GetDeviceIntrefaceCompatibleds(devinfo,out classid,out subclassid,out protid);
                        DeviceNodeInfo dnInfo = new DeviceNodeInfo(strID);
                        // Overwrites the triple that Load read in the constructor, so child
                        // compatibility checks use the values from the child record.
                        dnInfo.setDeviceNodeClassId(classid,subclassid,protid);
                        items.Add(dnInfo);
                    }
                }
            }
        }

        public IDeviceNodeInfo Find(string id)
        {
            lock (SyncRoot)
            {
                foreach (IDeviceNodeInfo node in items)
                {
                    // Ids are compared ignoring case, consistent with DeviceNodeInfo.Equals.
                    if (string.Compare(node.Id, id, true) == 0)
                    {
                        return node;
                    }
                }
                return null;
            }
        }

        public IDeviceNodeInfo Find(int classId, int subClassId, int protId)
        {
            lock (SyncRoot)
            {
                foreach (IDeviceNodeInfo node in items)
                {
                    if (node.IsCompatible(classId, subClassId, protId))
                    {
                        return node;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Delegates to each node's IsCompatible: an empty GUID compares the triple, and any other
        /// GUID compares the node's live class GUID.
        /// </summary>
        public IDeviceNodeInfo Find(System.Guid classGuid, int classId, int subClassId, int protId)
        {
            lock (SyncRoot)
            {
                foreach (IDeviceNodeInfo node in items)
                {
                    if (node.IsCompatible(classGuid, classId, subClassId, protId))
                    {
                        return node;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Reads each node's ClassGuid, which queries the device tree for every node until one
        /// matches.
        /// </summary>
        public IDeviceNodeInfo Find(System.Guid classGuid)
        {
            lock (SyncRoot)
            {
                foreach (IDeviceNodeInfo node in items)
                {
                    if (node.ClassGuid == classGuid)
                    {
                        return node;
                    }
                }
                return null;
            }
        }

        #region IList<IDeviceNode> 成员

        /// <summary>
        /// Takes no lock, and an index outside the range throws ArgumentOutOfRangeException from
        /// the List.
        /// </summary>
        public IDeviceNodeInfo this[int index]
        {
            get
            {
                return items[index];
            }
        }

        #endregion

        #region ICollection<IDeviceNode> 成员

        public void CopyTo(System.Array array, int index)
        {
            lock (SyncRoot)
            {
                ((ICollection)items).CopyTo(array, index);
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can iterate it while Update runs.
        /// </summary>
        public IDeviceNodeInfo[] ToArray()
        {
            lock (SyncRoot)
            {
                return items.ToArray();
            }
        }

        /// <summary>
        /// Read without the lock, so the value can change right after it is returned if Update
        /// runs.
        /// </summary>
        public int Count
        {
            get { return items.Count; }
        }
        #endregion

        #region ICollection 成员

        public bool IsSynchronized
        {
            get { return ((ICollection)items).IsSynchronized; }
        }

        /// <summary>
        /// Comes from the inner List, so outside code that locks on this object excludes Update and
        /// the Find calls.
        /// </summary>
        public object SyncRoot
        {
            get { return ((ICollection)items).SyncRoot; }
        }

        #endregion

        #region IEnumerable 成员

        /// <summary>
        /// Returns the List's own enumerator without a lock; if Update runs during enumeration, the
        /// List enumerator throws InvalidOperationException on the next MoveNext.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        #endregion
    }
}
