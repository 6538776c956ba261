/*
 * Runs the base stream task from a caller-supplied stream into a file path, creating the file's
 * folder if it is missing.
 */
using System;
using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
	public class AsyncCopyStreamToFile : AsyncCopyStreamTask
	{
		string	destPath;
		public AsyncCopyStreamToFile(Stream source, string destPath, int bufferSize, SyncCompletedHandler complted, Object userState)
			: base(source, null, bufferSize, complted, userState)
		{
			this.destPath = destPath;
		}
		
		protected override bool OnWork(Object workUserState)
		{
			FileInfo fileInfo = new FileInfo(destPath);
			if (false == fileInfo.Directory.Exists)
			{
				fileInfo.Directory.Create();
			}
			// An existing file is truncated, and the file stream is disposed when the base OnWork
			// returns.
			using (destination = fileInfo.Create())
			{
				return base.OnWork(workUserState);
			}
		}
	}
}
