using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ZALRELIN.Common.Data
{
	/// <summary>
	/// Maps a managed type to the class id string the native library uses to create and release its
	/// objects.
	/// </summary>
	public static class IOSFactory
	{
		public static readonly string MMids_CLSID_ICopySqlitedb;

		private static Hashtable guid2InterfaceTable;

		static IOSFactory()
		{
			IOSFactory.MMids_CLSID_ICopySqlitedb = "1F9E0C23-C0AF-495c-86F4-DFEA08FE477C";
			IOSFactory.guid2InterfaceTable = new Hashtable();
			// Only ICopySqlitedb is registered, so any other type gets null or IntPtr.Zero back,
			// and ReleaseObj does nothing for it.
			IOSFactory.guid2InterfaceTable.Add(typeof(ICopySqlitedb), IOSFactory.MMids_CLSID_ICopySqlitedb);
		}

		public static object CreateObject(Type type)
		{
			Console.WriteLine("Mono:CreateObject");
			bool flag = IOSFactory.guid2InterfaceTable.ContainsKey(type);
			object result;
			if (flag)
			{
				object obj;
				// A status of 0 from the native create counts as success; any other code yields
				// null.
				bool flag2 = IOSFactory.CreateMobileDevMgr((string)IOSFactory.guid2InterfaceTable[type], out obj) == 0;
				if (flag2)
				{
					result = obj;
					return result;
				}
			}
			result = null;
			return result;
		}

		public static IntPtr CreateObjectPtr(Type type)
		{
			bool flag = IOSFactory.guid2InterfaceTable.ContainsKey(type);
			IntPtr result;
			if (flag)
			{
				IntPtr intPtr;
				bool flag2 = IOSFactory.CreateMobileDevMgrPtr((string)IOSFactory.guid2InterfaceTable[type], out intPtr) == 0;
				if (flag2)
				{
					result = intPtr;
					return result;
				}
			}
			result = IntPtr.Zero;
			return result;
		}

		public static void ReleaseObj(Type type, IntPtr handle)
		{
			bool flag = IOSFactory.guid2InterfaceTable.ContainsKey(type);
			if (flag)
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
			IntPtr intPtr;
			int num = IOSFactory.CreateMobileDevMgr(cid, out intPtr);
			// Wraps the raw pointer as a COM object, and only when creation succeeded.
			obj = ((num == 0) ? Marshal.GetObjectForIUnknown(intPtr) : null);
			return num;
		}

		private static int CreateMobileDevMgrPtr(string cid, out IntPtr obj)
		{
			int result = IOSFactory.CreateMobileDevMgr(cid, out obj);
			return result;
		}
	}
}
