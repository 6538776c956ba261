/*
 * Wraps one WIA item. Its name, extension and derived file name are cached at construction, while
 * device ID, device name, PnP ID and size are read live from the item's property storage on each
 * access. GetItemName is shared with WIAHelper and WiaItemList, so names are read the same way
 * everywhere. Children builds a WiaItemList on first use and keeps it.
 */
using System.Runtime.InteropServices;

namespace System.Windows.WIA
{
	public class WiaItem
	{
		private IWiaItem item;
		private string itemName;
		private string extension;
		private string fileName;
		private WiaItemList children;

		public WiaItem(IWiaItem item)
		{
			GetItemName(item, out itemName, out extension);
			Init(item);
		}

		/// <summary>
		/// Used when the caller has already read the name and extension, as WiaItemList.Update
		/// does, to avoid a second property read.
		/// </summary>
		public WiaItem(IWiaItem item, string itemName, string extension)
		{
			this.itemName = itemName;
			this.extension = extension;
			Init(item);
		}

		private void Init(IWiaItem item)
		{
			this.item = item;
			// The file name is the name, a dot and the extension. For example, "IMG1" and "JPG"
			// give "IMG1.JPG", and when both are empty the result is just ".".
			this.fileName = itemName + "." + extension;
		}

		public void Delete()
		{
			item.DeleteItem(0);
		}

		/// <summary>
		/// Returns false with both outputs empty when the item exposes no IWiaPropertyStorage.
		/// Otherwise it reads both properties in one ReadMultiple call, with pv order following ps.
		/// </summary>
		internal static bool GetItemName(IWiaItem item, out string itemName, out string extension)
		{
			IWiaPropertyStorage storage = item as IWiaPropertyStorage;
			if (storage != null)
			{
				PROPSPEC[] ps = new PROPSPEC[2];
				PROPVARIANT[] pv = new PROPVARIANT[2];

				ps[0].ulKind = WiaNativeMethods.PRSPEC_PROPID;
				ps[0].propid = WiaNativeMethods.WIA_IPA_ITEM_NAME;

				ps[1].ulKind = WiaNativeMethods.PRSPEC_PROPID;
				ps[1].propid = WiaNativeMethods.WIA_IPA_FILENAME_EXTENSION;

				storage.ReadMultiple(ps.Length, ps, pv);

				itemName = Marshal.PtrToStringAuto(pv[0].pszVal);
				extension = Marshal.PtrToStringAuto(pv[1].pszVal);
			}
			else
			{
				itemName = string.Empty;
				extension = string.Empty;
			}

			return storage != null;
		}

		/// <summary>
		/// Same as the IWiaItem overload, for WIA 2 items.
		/// </summary>
		internal static bool GetItemName(IWiaItem2 item, out string itemName, out string extension)
		{
			IWiaPropertyStorage storage = item as IWiaPropertyStorage;
			if (storage != null)
			{
				PROPSPEC[] ps = new PROPSPEC[2];
				PROPVARIANT[] pv = new PROPVARIANT[2];

				ps[0].ulKind = WiaNativeMethods.PRSPEC_PROPID;
				ps[0].propid = WiaNativeMethods.WIA_IPA_ITEM_NAME;

				ps[1].ulKind = WiaNativeMethods.PRSPEC_PROPID;
				ps[1].propid = WiaNativeMethods.WIA_IPA_FILENAME_EXTENSION;

				storage.ReadMultiple(ps.Length, ps, pv);

				itemName = Marshal.PtrToStringAuto(pv[0].pszVal);
				extension = Marshal.PtrToStringAuto(pv[1].pszVal);
			}
			else
			{
				itemName = string.Empty;
				extension = string.Empty;
			}

			return storage != null;
		}

		public IWiaItem InnerItem
		{
			get
			{
				return item;
			}
		}

		public string ItemName
		{
			get
			{
				return itemName;
			}
		}

		public string UniqueDeviceID
		{
			get
			{
				return this[WiaNativeMethods.WIA_DIP_DEV_ID];
			}
		}

		public string DeviceName
		{
			get
			{
				return this[WiaNativeMethods.WIA_DIP_DEV_NAME];
			}
		}

		/// <summary>
		/// Reads a property's lVal member. It returns 0 when the item has no property storage,
		/// which looks the same as a stored 0.
		/// </summary>
		public long GetLValue(int index)
		{
			IWiaPropertyStorage storage = item as IWiaPropertyStorage;
			if (storage != null)
			{
				PROPSPEC[] ps = new PROPSPEC[1];
				PROPVARIANT[] pv = new PROPVARIANT[1];

				ps[0].ulKind = WiaNativeMethods.PRSPEC_PROPID;
				ps[0].propid = index;

				storage.ReadMultiple(ps.Length, ps, pv);
				return pv[0].lVal;
			}
			return 0;
		}

		public long ItemSize
		{
			get
			{
				return GetLValue(WiaNativeMethods.WIA_IPA_ITEM_SIZE);
			}
		}

		/// <summary>
		/// Reads any property by ID and interprets it through pszVal. It returns string.Empty when
		/// the item has no property storage.
		/// </summary>
		public string this[int index]
		{
			get
			{
				IWiaPropertyStorage storage = item as IWiaPropertyStorage;
				if (storage != null)
				{
					PROPSPEC[] ps = new PROPSPEC[1];
					PROPVARIANT[] pv = new PROPVARIANT[1];

					ps[0].ulKind = WiaNativeMethods.PRSPEC_PROPID;
					ps[0].propid = index;

					storage.ReadMultiple(ps.Length, ps, pv);
					return Marshal.PtrToStringAuto(pv[0].pszVal);
				}
				return string.Empty;
			}
		}

		public string PnpId
		{
			get
			{
				return this[WiaNativeMethods.WIA_DIP_PNP_ID];
			}
		}

		public string Extension
		{
			get
			{
				return extension;
			}
		}

		public string FileName
		{
			get
			{
				return fileName;
			}
		}

		public WiaItemList Children
		{
			get
			{
				// Built only once, so later changes to the item's children show only after
				// Children.Update().
				if (children == null)
				{
					children = new WiaItemList(item);
				}
				return children;
			}
		}
	}
}
