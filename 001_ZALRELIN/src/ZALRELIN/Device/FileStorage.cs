/*
 * Implements writable storage over one FileInfo. Name, size, times and existence are read straight
 * from it, Create makes the parent directory and the file, and Delete removes the file. Creation
 * and write times cannot be set here; their setters throw InvalidOperationException.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using ZALRELIN.Common;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Writable storage for one file path. Metadata comes from a FileInfo that caches after its
	/// first read, until Refresh or Create reads it again.
	/// </summary>
	public class FileStorage : IStreamStorage , IFileStreamStorage
	{
		
		FileInfo fileInfo;

		public FileStorage (FileInfo fileInfo)
		{
			this.fileInfo = fileInfo;
		}

		public FileStorage (string filePath)
		{
			fileInfo = new FileInfo (filePath);
		}

		#region IFileInfoName implementation

		public string FullName {
			get {
				return fileInfo.FullName;
			}
		}

		public string Name {
			get {
				return fileInfo.Name;
			}
		}

		public string FileName {
			get {
				return fileInfo.Name;
			}
		}

		public string Path {
			get {
				return fileInfo.FullName;
			}
		}

		public string Extension {
			get {
				return fileInfo.Extension;
			}
		}

		public long Length {
			get {
				// FileInfo.Length throws FileNotFoundException when the cached state says the file
				// is missing.
				return fileInfo.Length;
			}
		}
		#endregion
		#region IFileInfoTimes implementation
		public string MimeType {
			get {
				// The MIME type comes from the extension alone, not from the file's contents.
				return MimeTypes.MimeTypeByExtension (fileInfo.Extension);
			}
		}

		public DateTime CreationTime {
			get {
				return fileInfo.CreationTime;
			}
			set {
				throw new InvalidOperationException ();
			}
		}

		public DateTime LastWriteTime {
			get {
				return fileInfo.LastWriteTime;
			}
			set {
				throw new InvalidOperationException ();
			}
		}
		#endregion
		#region IFileStorage implementation

		public bool Exists {
			get {
				return fileInfo.Exists;
			}
		}

		public Stream Create (FileOptions options)
		{
			// Creates any missing parent directories first, because FileInfo.Create does not. An
			// existing file is overwritten, and options is not used.
			fileInfo.Directory.Create ();
			Stream stream = fileInfo.Create ();
			// Refresh drops the cached state so that Exists and Length describe the new file
			// rather than the state before Create.
			fileInfo.Refresh ();
			return stream;
		}
		#endregion

		#region IFileInfoDelete implementation
		public void Delete ()
		{
			// Exists is the cached value, so a file created elsewhere after the last refresh is
			// not deleted. A missing file is a no-op.
			if (fileInfo.Exists) {
				fileInfo.Delete ();
				return;
			}
		}

		#endregion

		#region IFileInfoRefresh implementation
		public void Refresh ()
		{
			fileInfo.Refresh ();
		}

		public bool IsVirtual {
			get {
				return false;
			}
		}

		public FileAttributes Attributes {
			get {
				return 0;
			}
			set {
				throw new InvalidOperationException ();
			}
		}

		public DateTime LastAccessTime {
			get {
				return DateTime.Now;
			}
			set {
				throw new InvalidOperationException ();
			}
		}
		#endregion
		#region IFileStreamSource implementation
		public IStreamSource Source {
			get {
				throw new InvalidOperationException ();
			}
		}

		public IStreamStorage Storage {
			get {
				throw new InvalidOperationException ();
			}
		}
		#endregion
	}
}
