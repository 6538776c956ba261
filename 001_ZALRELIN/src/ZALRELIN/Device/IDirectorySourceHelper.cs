/*
 * Extension methods that resolve a file name through GetFileSource and then open, delete or test
 * that one file.
 */
using System.IO;
using ZALRELIN.Common;

namespace ZALRELIN.Device
{
	public static class IDirectorySourceHelper
	{
		#region IDirectorySource implementation

		public static Stream OpenRead (this IDirectorySource This, string fileName, FileOptions options)
		{
			return This.GetFileSource (fileName).OpenRead (options);
		}

		public static bool Delete (this IDirectorySource This, string fileName)
		{
			var f = This.GetFileSource (fileName);
			
			// A null source counts as missing. The method returns true only when the file existed
			// and Delete was called.
			if (f != null) {
				if (f.Exists) {
					f.Delete ();
					return true;
				}
			}
			
			return false;
		}

		public static bool FileExists (this IDirectorySource This, string fileName)
		{
			var f = This.GetFileSource (fileName);
			
			return f != null && f.Exists;
		}

		#endregion
		
	}
}
