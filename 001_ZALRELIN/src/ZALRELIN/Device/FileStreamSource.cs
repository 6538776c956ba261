/*
 * Exposes an already open FileStream as a read source. Reads are delegated to a StreamSource,
 * which closes the stream on Close only when owned is true.
 */
using System;
using System.IO;

namespace ZALRELIN.Device
{
	public class FileStreamSource : FileInfoBase, IFileStreamSource
	{
		StreamSource source;
		public FileStreamSource (FileStream source,bool owned):base (new FileInfo(source.Name))
		{
			this.source = new StreamSource (source, owned);
		}
		~FileStreamSource ()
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
			if (disposing) {
				Close ();
			}	
		}
		

		public void Close ()
		{
			var s = source;
			// Clearing the field first makes a second Close, or a Dispose that follows it, a
			// no-op. OpenRead must not be called after Close.
			source = null;
				
			if (s != null) {
				s.Close ();
			}
			
		}
		#region IFileSource implementation

		public Stream OpenRead (FileOptions options)
		{
			return source.OpenRead (options);
		}
		#endregion
	}
}
