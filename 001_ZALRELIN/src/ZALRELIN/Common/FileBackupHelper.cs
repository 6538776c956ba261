/*
 * Keeps a copy of one file at a backup path so that the file can later be put back. Backup copies
 * the source over the backup path. Restore moves the backup back onto the source path, and Delete
 * removes the backup. Dispose and the finalizer both call Delete, so any backup still on disk is
 * removed when the helper is disposed or collected. Restore must therefore run before disposal.
 * Errors are caught, logged through Loger and reported as false.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZALRELIN.Common
{
	/// <summary>
	/// 文件备份帮助类
	/// </summary>
	public class FileBackupHelper : IDisposable
	{
		private const string DefaultBackupExtension = ".tmp";
        private readonly string sourcePath;
        private readonly string backupPath;
		#region 构造函数
		public FileBackupHelper(string sourcePath) : this(sourcePath, string.Empty)
		{

		}
		public FileBackupHelper(string sourcePath,string backupPath)
		{
			this.sourcePath = sourcePath;
			this.backupPath = backupPath;
			// A null or empty backupPath falls back to the source path plus ".tmp", e.g. "app.cfg"
			// gives "app.cfg.tmp".
			if (string.IsNullOrEmpty(backupPath))
				this.backupPath = sourcePath + DefaultBackupExtension;
		}
		/// <summary>
		/// Runs only if Dispose was never called, and still deletes the backup file.
		/// </summary>
		~FileBackupHelper()
		{
			this.Dispose(false);
		}
		#endregion

		#region 实现IDisposable中的接口方法
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// 释放对象
		/// 删除备份文件
		/// </summary>
		private void Dispose(bool disposing)
		{
			// The disposing flag is ignored because both paths do the same thing: delete the
			// backup file.
			this.Delete();
		}
		#endregion


		#region 备份还原文件
		/// <summary>
		/// 备份文件
		/// </summary>
		/// <returns></returns>
		public bool Backup()
		{
			try
			{
				FileInfo sourceFile = new FileInfo(sourcePath);
				if (sourceFile.Exists)
				{
					// Overwrite is true, so a new Backup replaces any earlier backup at the same
					// path.
					FileInfo backupFile = sourceFile.CopyTo(backupPath, true);
					return backupFile.Exists;
				}
			}
			catch (Exception ex)
			{
				Loger.Write("[FileBackupHelper] Backup file error: ", ex);
			}
			// Reached when the source file does not exist or the copy threw.
			return false;
		}

		/// <summary>
		/// 还原文件
		/// </summary>
		/// <returns></returns>
		public bool Restore()
		{
			try
			{
				FileInfo backupFile = new FileInfo(backupPath);
				if (backupFile.Exists)
				{
					// Replace moves the backup onto the source, so the backup file is gone
					// afterwards. The null argument means the replaced source is not kept. Replace
					// throws when the source file no longer exists, and that case ends as a logged
					// false.
					FileInfo sourceFile = backupFile.Replace(sourcePath, null);
					return sourceFile.Exists;
				}
			}
			catch (Exception ex)
			{
				Loger.Write("Restore file error: ", ex);
			}
			return false;
		}

		/// <summary>
		/// 删除备份文件
		/// </summary>
		/// <returns></returns>
		public bool Delete()
		{
			try
			{
				FileInfo file = new FileInfo(backupPath);
				if (file.Exists)
				{
					file.Delete();
				}
				// Also true when there was no backup file to delete.
				return true;
			}
			catch (Exception ex)
			{
				Loger.Write("Delete Backup Error: ", ex);
				return false;
			}
		}
		#endregion

		public string SourcePath
		{
			get { return this.sourcePath; }
		}

		public string BackupPath
		{
			get { return this.backupPath; }
		}
	}
}
