/*
 * Presents a stream as a reusable read source. The position at construction is saved, and each
 * OpenRead seeks back to it and returns the stream wrapped in NoCloseStream. Close closes the
 * stream only when owned.
 */
using System;
using System.IO;
using ZALRELIN.Common;
namespace ZALRELIN.Device
{
	public class StreamSource : IStreamSource
	{
		Stream source;
		long savePosition;
		bool owned;
		public StreamSource (Stream source)
			: this (source, false)
		{
		}
		
		public StreamSource (Stream source, bool owned)
		{
			this.source = source;
			this.owned = owned;
			try {
				if (source.CanRead) {
					if (source.CanSeek) {
						// Streams that cannot read or seek keep savePosition at 0 and are never
						// repositioned, and any exception while probing is ignored.
						savePosition = source.Position;
					}
				}
			} catch {
			}
		}
		~StreamSource ()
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
	
		public void Close ()
		{
			var s = source;
			source = null;
			if (owned) {
				if (s != null) {
					s.Close ();
				}
			}
		}
		#region IFileInfoExists implementation

		public bool Exists {
			get {
				return source != null && source.CanRead;
			}
		}

		public virtual long Length {
			get {
				long r = -1;
				try {
							
					if (source.CanSeek) {
						// Counts from the current position, not from savePosition. Position 100 of
						// 300 gives 200, and after reading to the end it gives 0 until OpenRead
						// rewinds. A result of -1 means the length could not be read.
						r = source.Length - source.Position;
					} else {
						r = source.Length;
					}
				} catch {
				}
			
				return r;
			}
		}
		#endregion
		#region IFileStreamSource implementation
		public Stream OpenRead (FileOptions options)
		{
			try {
				if (source.CanRead) {
					if (source.CanSeek) {
						source.Position = savePosition;
					}
				}
			} catch {
			}

			return new NoCloseStream (source);
		}
		#endregion
	}

}
