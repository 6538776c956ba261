using System;
using System.IO;
using ZALRELIN.Common;

namespace ZALRELIN.Device
{
	/// <summary>
	/// Wraps a caller's stream as a write target, the twin of StreamSource. Every Create seeks
	/// back to the position seen at construction, cuts the stream there and returns a wrapper that
	/// does not close the stream.
	/// </summary>
	public class StreamStorage : IStreamStorage, IDisposable
	{
		Stream storage;
		long savePosition;
		bool owned;

		public StreamStorage (Stream storage, bool owned)
		{
			this.storage = storage;
			this.owned = owned;
			// A position is saved only for seekable streams. Any failure leaves it at 0.
			try {
				if (storage.CanSeek) {
					savePosition = storage.Position;
				}
			} catch {
			}
		}

		~StreamStorage ()
		{
			Dispose (false);
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		void Dispose (bool disposing)
		{
			Close ();
		}

		/// <summary>
		/// The reference is cleared first, so a repeated Close does nothing. The stream is closed
		/// only when owned.
		/// </summary>
		public void Close ()
		{
			var s = storage;
			storage = null;
			if (owned && s != null) {
				s.Close ();
			}
		}

		public bool Exists {
			get {
				return storage != null && storage.CanWrite;
			}
		}

		/// <summary>
		/// The bytes written after the saved position; -1 when the stream cannot tell.
		/// </summary>
		public virtual long Length {
			get {
				try {
					return storage.Length - savePosition;
				} catch {
					return -1;
				}
			}
		}

		public Stream Create (FileOptions options)
		{
			if (storage.CanSeek) {
				storage.Position = savePosition;
				storage.SetLength (savePosition);
			}
			return new NoCloseStream (storage);
		}

		/// <summary>
		/// Removes what was written after the saved position.
		/// </summary>
		public void Delete ()
		{
			if (storage.CanSeek) {
				storage.SetLength (savePosition);
			}
		}
	}
}
