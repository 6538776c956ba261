using System;
using System.IO;
using ZALRELIN.Common;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Wraps an open FileStream as file storage. Name and times come from a FileInfo built from
	/// the stream's name, the size from the stream.
	/// </summary>
	public class FileStreamStorage : StreamStorage, IFileStreamStorage
	{
		FileInfo fileInfo;
		FileStream stream;
	
		public FileStreamStorage (FileStream storage,bool owned) : base(storage,owned)
		{
			this.stream = storage;
			// FileInfo caches file data after its first read, so values reflect that snapshot
			// until Refresh.
			fileInfo = new FileInfo(storage.Name);
		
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

		/// <summary>
		/// Reports the whole size of the stream, written and buffered data included, whatever its
		/// current position.
		/// </summary>
		public override long Length {
			get {
				return stream.Length;
			}
		}

		#endregion

		#region IFileInfoTimes implementation
		public string MimeType {
			get {
				return MimeTypes.MimeTypeByExtension (fileInfo.Extension);
			}
		}

		/// <summary>
		/// Creation, write and access times are read-only here, and every setter throws
		/// InvalidOperationException.
		/// </summary>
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

		#region IFileExists implementation
		public bool Exists {
			get {
				return fileInfo.Exists;

			}
		}
		#endregion

		#region IFileInfoDelete implementation
		public void Delete ()
		{
			// The stream is closed before the file is deleted, so this wrapper's own handle is
			// released before deletion.
			Close (); 
			fileInfo.Delete ();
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
