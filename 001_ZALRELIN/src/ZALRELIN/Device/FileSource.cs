/*
 * Opens the wrapped file for reading while letting other handles keep it open for reading or
 * writing.
 */
using System.IO;
using ZALRELIN.Common;

namespace ZALRELIN.Device
{
	public class FileSource : FileInfoBase, IFileStreamSource
	{
		public FileSource (FileInfo fileInfo) : base(fileInfo)
		{
			this.fileInfo = fileInfo;
		}
		public FileSource(string filePath) : base(filePath)
		{
		
		}

		#region IFileSource implementation

		public Stream OpenRead (FileOptions options)
		{
			// options is not used, and FileMode.Open throws if the file is missing.
			var r =  fileInfo.Open (FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			return r;
		}
		#endregion
	}
}
