using System;
using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
	/// <summary>
	/// Copies source to destination in the background. Subclasses that open the streams
	/// themselves set source and destination in OnWork before calling this OnWork.
	/// </summary>
	public class AsyncCopyStreamTask : AsyncTask
	{
		protected Stream source;
		protected Stream destination;
		private readonly int bufferSize;

		public AsyncCopyStreamTask(Stream source, Stream destination, int bufferSize, SyncCompletedHandler completed, Object userState)
			: base(null, null, completed, userState)
		{
			this.source = source;
			this.destination = destination;
			this.bufferSize = bufferSize;
		}

		/// <summary>
		/// Copies until the source ends or the task is cancelled, and reports progress when the
		/// source length is known. Returns false when cancelled.
		/// </summary>
		protected override bool OnWork(Object workUserState)
		{
			long length = source.CanSeek ? source.Length - source.Position : 0;
			long copied = 0;
			byte[] buffer = new byte[bufferSize];
			int read;
			while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
			{
				if (IsCancelled)
				{
					return false;
				}
				destination.Write(buffer, 0, read);
				copied += read;
				if (length > 0)
				{
					OnProgress((int)(copied * 100 / length));
				}
			}
			destination.Flush();
			return !IsCancelled;
		}
	}
}
