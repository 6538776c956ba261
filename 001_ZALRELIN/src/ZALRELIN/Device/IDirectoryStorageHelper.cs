/*
 * Extension methods that build a storage object for a child name through GetDirStorage or
 * GetFileStorage, then call one member on it.
 */
namespace ZALRELIN.Device
{
	public static class IDirectoryStorageHelper
	{
		#region IDirectoryStorage implementation
		public static void CreateDirectory (this IDirectoryStorage This, string dirName)
		{
			This.GetDirStorage (dirName).Create ();
		}

		public static System.IO.Stream Create (this IDirectoryStorage This, string fileName, System.IO.FileOptions options)
		{
			return This.GetFileStorage (fileName).Create (options);
		}

		public static bool FileExists (this IDirectoryStorage This, string fileName)
		{
			return This.GetFileStorage (fileName).Exists;
		}
		#endregion
	}
}
