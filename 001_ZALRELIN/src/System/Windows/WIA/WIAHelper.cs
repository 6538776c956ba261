/*
 * Locates and opens WIA devices and searches their item trees. CreateWiaMgr first tries a driver
 * key, such as the one FindWiaDriverKey returns. If that does not give the expected device, it
 * lists local devices and opens each one whose name matches. CreateWiaMgr2 opens a device by key
 * through the WIA 2 manager. Each manager object is released in a finally block on every path,
 * while the device items it created go back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ZALRELIN.Common;
using ZALRELIN.Device;


namespace System.Windows.WIA
{

	public static class WIAHelper
	{
		/// <summary>
		/// Flag value handed to EnumDeviceInfo in CreateWiaMgr.
		/// </summary>
		private const int WIA_DEVINFO_ENUM_LOCAL = 16;

		/// <summary>
		/// Returns string.Empty, not null, when no child matches; CreateWiaMgr's IsNullOrEmpty
		/// check treats that as no key.
		/// </summary>
		public static string FindWiaDriverKey(IDeviceNodeInfo info)
		{
			string driverKey = string.Empty;
			IDeviceNodeInfo find = info.Children.Find(DEVICE_CLASS_GUID.USB, DEVICE_SERVICE_NAME.WinUsb, 1);
			if (find != null)
			{
				driverKey = find.DriverKey;
			}
			return driverKey;
		}

		public static WiaItem[] CreateWiaMgr(string modelName, string deviceName, string driverKey)
		{
			IWiaDevMgr mgr = null;
			try
			{
				mgr = new WiaDevMgr() as IWiaDevMgr;
				// The direct path is accepted only when the opened device reports exactly
				// deviceName (ordinal, case-sensitive). A failed HRESULT or a different name falls
				// through to enumeration.
				if (!string.IsNullOrEmpty(driverKey))
				{
					IWiaItem item;
					int hr = mgr.CreateDevice(driverKey, out item);
					if (hr == WIAErrors.S_OK)
					{
						WiaItem device = new WiaItem(item);
						if (string.Equals(device.DeviceName, deviceName))
						{
							return new WiaItem[] { device };
						}
					}

				}

				// Fallback: open every local device whose name equals modelName or deviceName,
				// ignoring case. The array may be empty; null comes back only after an exception.
				IEnumWIA_DEV_INFO infoList = mgr.EnumDeviceInfo(WIA_DEVINFO_ENUM_LOCAL);
				int itemCount = infoList.GetCount();
				List<WiaItem> items = new List<WiaItem>();
				for (int i = 0; i < itemCount; i++)
				{
					IWiaPropertyStorage storage;
					int ret;
					infoList.Next(1, out storage, out ret);
					WiaDevice device = new WiaDevice(storage);
					if (!string.Equals(device.DeviceName, modelName, StringComparison.CurrentCultureIgnoreCase)
						&& !string.Equals(device.DeviceName, deviceName, StringComparison.CurrentCultureIgnoreCase))
					{
						continue;
					}
					IWiaItem item;
					var r = mgr.CreateDevice(device.DeviceId, out item);
					if (r == WIAErrors.S_OK)
					{
						items.Add(new WiaItem(item));
					}
				}
				return items.ToArray();
			}
			catch (Exception e)
			{
				Loger.Write("Create IWiaDevMgr Error: ", e);
			}
			finally
			{
				if (mgr != null)
				{
					Marshal.FinalReleaseComObject(mgr);
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null for an empty key, a failed HRESULT or an exception.
		/// </summary>
		public static IWiaItem2 CreateWiaMgr2(string driverKey)
		{
			if (!string.IsNullOrEmpty(driverKey))
			{
				IWiaDevMgr2 mgr = null;
				try
				{
					mgr = new WiaDevMgr2() as IWiaDevMgr2;
					IWiaItem2 item;
					var r = mgr.CreateDevice(0, driverKey, out item);
					if (r == WIAErrors.S_OK)
					{
						return item;
					}
				}
				catch (Exception e)
				{
					Loger.Write("Create IWiaDevMgr Error:", e);
				}
				finally
				{
					if (mgr != null)
					{
						Marshal.FinalReleaseComObject(mgr);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Sends the synchronize command. The HRESULT is not checked, and notUsed only fills the
		/// ref parameter.
		/// </summary>
		public static void Refresh(IWiaItem item)
		{
			IWiaItem notUsed = null;
			item.DeviceCommand(0, WiaNativeMethods.WIA_CMD_SYNCHRONIZE, ref notUsed);
		}

		/// <summary>
		/// Depth-first, pre-order search that returns the first match. Each child is tested, then
		/// its subtree is searched before the next sibling. The parent itself is tested only while
		/// itemCount is still 0, that is when it has no children or enumeration failed before
		/// counting. Example: a root has child A, and A has child B named "x". The root is not
		/// tested, A fails, and FindItem(A) returns B. An exception after counting ends in null.
		/// </summary>
		public static IWiaItem FindItem(IWiaItem parentItem, string findItemName)
		{
			int itemCount = 0;
			try
			{
				IEnumWiaItem enumItem;
				int hr = parentItem.GetEnumChildItems(out enumItem);
				if (hr == WIAErrors.S_OK)
				{
					itemCount = enumItem.GetCount();
					for (int i = 0; i < itemCount; i++)
					{
						IWiaItem item;
						int ret = 1;
						enumItem.Next(ret, out item, out ret);
						if (IsMatch(item, findItemName))
						{
							return item;
						}

						var findItem = FindItem(item, findItemName);
						if (findItem != null)
						{
							return findItem;
						}
					}
				}
			}
			catch (Exception e)
			{
				Loger.Write("FindItem Error:", e);
			}

			if (itemCount == 0)
			{
				if (IsMatch(parentItem, findItemName))
				{
					return parentItem;
				}
			}

			return null;
		}

		/// <summary>
		/// Only the name is compared, ignoring case under the current culture; the extension plays
		/// no part.
		/// </summary>
		private static bool IsMatch(IWiaItem item, string findItemName)
		{
			string itemName;
			string extension;
			WiaItem.GetItemName(item, out itemName, out extension);
			return string.Equals(itemName, findItemName, StringComparison.CurrentCultureIgnoreCase);
		}

		public static IWiaItem2 FindItem(IWiaItem2 parentItem, string findItemName)
		{
			int itemCount = 0;
			try
			{
				IEnumWiaItem2 enumItem;
				int hr = parentItem.GetEnumChildItems(null, out enumItem);
				if (hr == WIAErrors.S_OK)
				{
					itemCount = enumItem.GetCount();
					for (int i = 0; i < itemCount; i++)
					{
						IWiaItem2 item;
						int ret = 1;
						enumItem.Next(ret, out item, out ret);
						if (IsMatch(item, findItemName))
						{
							return item;
						}

						var findItem = FindItem(item, findItemName);
						if (findItem != null)
						{
							return findItem;
						}
					}
				}
			}
			catch (Exception e)
			{
				Loger.Write("FindItem Error:", e);
			}

			if (itemCount == 0)
			{
				if (IsMatch(parentItem, findItemName))
				{
					return parentItem;
				}
			}

			return null;
		}

		private static bool IsMatch(IWiaItem2 item, string findItemName)
		{
			string itemName;
			string extension;
			WiaItem.GetItemName(item, out itemName, out extension);
			return string.Equals(itemName, findItemName, StringComparison.CurrentCultureIgnoreCase);
		}
	}

}
