/*
 * Wraps the native SQLite copy object's calls so that callers get a plain success flag instead of
 * status codes or exceptions. CreateCopySqlitedb builds the object, and each other method passes
 * it to one native call. A status of -3 is logged as the software not being registered, and any
 * thrown exception is logged and turned into -1. Each method returns true only when the status is
 * 0.
 */
using System;

namespace ZALRELIN.Common.Data
{
	public static class CopySqlitedbHelper
	{
		public static ICopySqlitedb CreateCopySqlitedb()
		{
			ICopySqlitedb iCopysqlitedb = new ICopySqlitedb();
			if (iCopysqlitedb == null)
			{
				Loger.WriteLine("CreateCopySqlitedb failed! ICopySqlitedb is null", LogLevel.Error);
				throw new InvalidOperationException();
			}
			return iCopysqlitedb;
		}

		public static bool CreateSqliteResource(ICopySqlitedb iCopysqlitedb, string Savepath)
		{
			int num = -1;
			try
			{
				num = iCopysqlitedb.ReleaseSqliteExe(Savepath);
				bool flag = num == -3;
				if (flag)
				{
					Loger.WriteLine("CreateSqliteResource failed, because the soft is not registed", LogLevel.Error);
				}
			}
			catch (Exception ex)
			{
				Loger.WriteLine("CreateSqliteResource failed: " + ex.Message, LogLevel.Error);
				num = -1;
			}
			// Any nonzero status gives false, including -3 and other negative codes, so the caller
			// learns the cause only from the log.
			return num == 0;
		}

		public static bool DumpSqlitedb(ICopySqlitedb iCopysqlitedb, string Dbpath, string Dumppath)
		{
			int num = -1;
			try
			{
				num = iCopysqlitedb.DumpSqlitedb(Dbpath, Dumppath);
				bool flag = num == -3;
				if (flag)
				{
					Loger.WriteLine("DumpSqlitedb failed, because the soft is not registed", LogLevel.Error);
				}
			}
			catch (Exception ex)
			{
				Loger.WriteLine("DumpSqlitedb failed: " + ex.Message, LogLevel.Error);
				num = -1;
			}
			return num == 0;
		}

		public static bool ImportSqlScript(ICopySqlitedb iCopysqlitedb, string Scriptpath, string Dbpath)
		{
			int num = -1;
			try
			{
				num = iCopysqlitedb.ImportSqlScript(Scriptpath, Dbpath);
				bool flag = num == -3;
				if (flag)
				{
					Loger.WriteLine("ImportSqlScript failed, because the soft is not registed", LogLevel.Error);
				}
			}
			catch (Exception ex)
			{
				Loger.WriteLine("ImportSqlScript failed: " + ex.Message, LogLevel.Error);
				num = -1;
			}
			return num == 0;
		}
	}
}
