/*
 * Writable counterpart of DirectorySource. Child file and directory names are joined to this
 * directory's full path and wrapped in FileStorage or DirectoryStorage objects, which touch the
 * disk only when used. DriveInfo builds a new object from the root name on each read.
 */
using System.IO;

namespace ZALRELIN.Device
{
	public class DirectoryStorage : DirectorySource, IDirectoryStorage, IDriveStorage
	{
		public DirectoryStorage (string folder) : base(folder)
		{
		}
		
		public DirectoryStorage (DirectoryInfo dirInfo) : base(dirInfo)
		{
		}
		
		#region IDirectoryInfoSourceStorage implementation
		public IStreamStorage GetFileStorage (string fileName)
		{
			var r = new FileStorage (Path.Combine (info.FullName, fileName));
			return r;
		}

		public IDirectoryStorage GetDirStorage (string dirName)
		{
			var r = new DirectoryStorage (Path.Combine (info.FullName, dirName));
			return r;
		}
		#endregion
		#region IDriveStorage implementation
		public IDriveInfo DriveInfo {
			get {
				return new DriveInfoBase (info.Root.Name);
			}
		}
		#endregion
	}

}
