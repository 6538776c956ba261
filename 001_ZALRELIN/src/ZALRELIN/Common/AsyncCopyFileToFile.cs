/*
 * Runs the base stream task between two file paths, opening the source for reading and creating
 * the destination file, and its folder if needed, before calling the base OnWork.
 */
using System;
using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
	public class AsyncCopyFileToFile : AsyncCopyStreamTask
	{
		string	sourcePath;
		string	destPath;
		public AsyncCopyFileToFile(string sourcePath, string destPath, int bufferSize, SyncCompletedHandler complted, Object userState)
			: base(null, null, bufferSize, complted, userState)
		{
			this.sourcePath = sourcePath;
			this.destPath = destPath;
		}
		
		protected override bool OnWork(Object workUserState)
		{
			using (source = File.OpenRead(sourcePath))
			{
				FileInfo fileInfo = new FileInfo(destPath);
				if (false == fileInfo.Directory.Exists)
				{
					fileInfo.Directory.Create();
				}
				// An existing file is truncated, and both streams are disposed as soon as the base
				// OnWork returns.
				using (destination = fileInfo.Create())
				{
					return base.OnWork(workUserState);
				}
			}
		}
	}
}
