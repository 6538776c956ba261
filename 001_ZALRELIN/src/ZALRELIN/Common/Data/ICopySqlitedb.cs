/*
 * Holds a handle to a native object and exposes its SQLite operations, with each instance method
 * forwarding the handle and string paths to the matching export of the bundled dylib. The
 * constructor gets the handle from IOSFactory. Release returns the handle and zeroes the field, so
 * any call made after Release passes a zero handle. Paths are marshalled as BSTRs, and the results
 * are raw integer status codes that CopySqlitedbHelper interprets.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Common.Data
{
	public class ICopySqlitedb
	{
		private IntPtr handle;

		[DllImport("@executable_path/../MonoBundle/SEiMobileDeviceLib.dylib", EntryPoint = "ReleaseSqliteExe", ExactSpelling = true)]
		public static extern int ReleaseSqliteExe(IntPtr handle, [MarshalAs(UnmanagedType.BStr)] string pSavepath);

		[DllImport("@executable_path/../MonoBundle/SEiMobileDeviceLib.dylib", EntryPoint = "DumpSqlitedb", ExactSpelling = true)]
		public static extern int DumpSqlitedb(IntPtr handle, [MarshalAs(UnmanagedType.BStr)] string Dbpath, [MarshalAs(UnmanagedType.BStr)] string Dumppath);

		[DllImport("@executable_path/../MonoBundle/SEiMobileDeviceLib.dylib", EntryPoint = "SchemaSqlitedb", ExactSpelling = true)]
		public static extern int SchemaSqlitedb(IntPtr handle, [MarshalAs(UnmanagedType.BStr)] string Dbpath, [MarshalAs(UnmanagedType.BStr)] string Dumppath);

		[DllImport("@executable_path/../MonoBundle/SEiMobileDeviceLib.dylib", EntryPoint = "ImportSqlScript", ExactSpelling = true)]
		public static extern int ImportSqlScript(IntPtr handle, [MarshalAs(UnmanagedType.BStr)] string Scriptpath, [MarshalAs(UnmanagedType.BStr)] string Dbpath);

		public ICopySqlitedb()
		{
			// If the factory fails, the handle is IntPtr.Zero and the object is still constructed.
			this.handle = IOSFactory.CreateObjectPtr(typeof(ICopySqlitedb));
		}

		public void Release()
		{
			IOSFactory.ReleaseObj(typeof(ICopySqlitedb), this.handle);
			this.handle = default(IntPtr);
		}

		public int ReleaseSqliteExe(string Savepath)
		{
			return ICopySqlitedb.ReleaseSqliteExe(this.handle, Savepath);
		}

		public int DumpSqlitedb(string Dbpath, string Dumppath)
		{
			return ICopySqlitedb.DumpSqlitedb(this.handle, Dbpath, Dumppath);
		}

		/// <summary>
		/// Takes the same arguments as DumpSqlitedb but calls a separate native export.
		/// </summary>
		public int SchemaSqlitedb(string Dbpath, string Dumppath)
		{
			return ICopySqlitedb.SchemaSqlitedb(this.handle, Dbpath, Dumppath);
		}

		public int ImportSqlScript(string Scriptpath, string Dbpath)
		{
			return ICopySqlitedb.ImportSqlScript(this.handle, Scriptpath, Dbpath);
		}
	}
}
