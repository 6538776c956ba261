/*
 * Maps managed wrapper types to class-id strings and asks the bundled native library to create or
 * release the matching native objects. The static constructor fills the table with one entry, for
 * ICopySqlitedb. Any other type is treated as unknown, so creation returns null or IntPtr.Zero and
 * release does nothing. CreateObject wraps the returned pointer as a COM object, while
 * CreateObjectPtr hands back the raw handle for callers that manage its lifetime.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ZALRELIN.Common.Data
{
	public static class IOSFactory
	{
		public static readonly string MMids_CLSID_ICopySqlitedb;

		private static Hashtable guid2InterfaceTable;

		static IOSFactory()
		{
			IOSFactory.MMids_CLSID_ICopySqlitedb = "1F9E0C23-C0AF-495c-86F4-DFEA08FE477C";
			IOSFactory.guid2InterfaceTable = new Hashtable();
			// Keys are Type objects, so lookups match only the exact registered type.
			IOSFactory.guid2InterfaceTable.Add(typeof(ICopySqlitedb), IOSFactory.MMids_CLSID_ICopySqlitedb);
		}

		public static object CreateObject(Type type)
		{
			Console.WriteLine("Mono:CreateObject");
			if (IOSFactory.guid2InterfaceTable.ContainsKey(type))
			{
				object obj;
				if (IOSFactory.CreateMobileDevMgr((string)IOSFactory.guid2InterfaceTable[type], out obj) == 0)
				{
					return obj;
				}
			}
			return null;
		}

		public static IntPtr CreateObjectPtr(Type type)
		{
			if (IOSFactory.guid2InterfaceTable.ContainsKey(type))
			{
				IntPtr handle;
				if (IOSFactory.CreateMobileDevMgrPtr((string)IOSFactory.guid2InterfaceTable[type], out handle) == 0)
				{
					return handle;
				}
			}
			return IntPtr.Zero;
		}

		public static void ReleaseObj(Type type, IntPtr handle)
		{
			if (IOSFactory.guid2InterfaceTable.ContainsKey(type))
			{
				IOSFactory.ReleaseObj((string)IOSFactory.guid2InterfaceTable[type], handle);
			}
		}

		[DllImport("@executable_path/../MonoBundle/SEiMobileDeviceLib.dylib", EntryPoint = "CreateMobileDevMgr", ExactSpelling = true)]
		public static extern int CreateMobileDevMgr([MarshalAs(UnmanagedType.LPStr)] string cid, out IntPtr ppObj);

		[DllImport("@executable_path/../MonoBundle/SEiMobileDeviceLib.dylib", EntryPoint = "ReleaseObj", ExactSpelling = true)]
		public static extern void ReleaseObj([MarshalAs(UnmanagedType.LPStr)] string cid, IntPtr handle);

		private static int CreateMobileDevMgr(string cid, out object obj)
		{
			Console.WriteLine("Mono:CreateMobileDevMgr");
			IntPtr handle;
			int status = IOSFactory.CreateMobileDevMgr(cid, out handle);
			// The pointer is wrapped only on a zero status, so a failed create never reaches
			// GetObjectForIUnknown and obj is null.
			obj = status == 0 ? Marshal.GetObjectForIUnknown(handle) : null;
			return status;
		}

		private static int CreateMobileDevMgrPtr(string cid, out IntPtr obj)
		{
			return IOSFactory.CreateMobileDevMgr(cid, out obj);
		}
	}
}
