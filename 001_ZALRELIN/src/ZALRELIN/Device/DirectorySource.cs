/*
 * A directory handle that hands out sources for child directories and files by joining the child
 * name to this directory's full path. Nothing is opened or checked until the returned object is
 * used.
 */
using System.IO;
using ZALRELIN.Common;

namespace ZALRELIN.Device
{
	public class DirectorySource : DirectoryInfoBase, IDirectoryInfoSource
	{
		public DirectorySource (string path):base(path)
		{
		}
		
		public DirectorySource (DirectoryInfo dirInfo) : base(dirInfo)
		{
		}
		#region IDirectoryInfoSource implementation
		public IDirectorySource GetDirSource (string childDir)
		{
			return new DirectorySource (Path.Combine (info.FullName, childDir));
		}
		#region IDirectorySource implementation
		public IFileStreamSource GetFileSource (string fileName)
		{
			return new FileSource (Path.Combine (info.FullName, fileName));
		}
		#endregion
		#endregion
	}

}
