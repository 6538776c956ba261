/*
 * Runs the base stream task from a file path into a caller-supplied stream: OnWork opens the file,
 * calls the base OnWork, and disposes the file stream when that returns.
 */
using System;
using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
	public class AsyncCopyFileToStream : AsyncCopyStreamTask
	{
		string	sourcePath;
		public AsyncCopyFileToStream(string sourcePath, Stream destination, int bufferSize, SyncCompletedHandler complted, Object userState)
			: base(null, destination, bufferSize, complted, userState)
		{
			this.sourcePath = sourcePath;
		}
		
		protected override bool OnWork(Object workUserState)
		{
			using (source = File.OpenRead(sourcePath))
			{
				return base.OnWork(workUserState);
			}
		}
	}
}
