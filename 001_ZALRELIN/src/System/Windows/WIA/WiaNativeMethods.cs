/*
 * Holds the numeric property IDs, the property-spec kind and the command GUIDs that these wrappers
 * use to build PROPSPEC arrays and device commands.
 */
using System;
using System.Runtime.InteropServices;

namespace System.Windows.WIA
{
	public static class WiaNativeMethods
	{
		/// <summary>
		/// ulKind value that makes a PROPSPEC select by numeric propid; every PROPSPEC built in
		/// these files sets it.
		/// </summary>
		public const int PRSPEC_PROPID = 1;
		/// <summary>
		/// Device-info IDs run without gaps from 2 (WIA_DIP_FIRST) to 17, and WIA_NUM_DIP equals
		/// the 16 IDs in that range.
		/// </summary>
		public const int WIA_DIP_DEV_ID = 2;
		public const int WIA_DIP_VEND_DESC = 3;
		public const int WIA_DIP_DEV_DESC = 4;
		public const int WIA_DIP_DEV_TYPE = 5;
		public const int WIA_DIP_PORT_NAME = 6;
		public const int WIA_DIP_DEV_NAME = 7;
		public const int WIA_DIP_SERVER_NAME = 8;
		public const int WIA_DIP_REMOTE_DEV_ID = 9;
		public const int WIA_DIP_UI_CLSID = 10;
		public const int WIA_DIP_HW_CONFIG = 11;
		public const int WIA_DIP_BAUDRATE = 12;
		public const int WIA_DIP_STI_GEN_CAPABILITIES = 13;
		public const int WIA_DIP_WIA_VERSION = 14;
		public const int WIA_DIP_DRIVER_VERSION = 15;
		public const int WIA_DIP_PNP_ID = 16;
		public const int WIA_DIP_STI_DRIVER_VERSION = 17;
		public const int WIA_NUM_DIP = 16;
		public const int WIA_RESERVED_FOR_NEW_PROPS = 1024;
		public const int WIA_RESERVED_FOR_ALL_MS_PROPS = 32768;

		/// <summary>
		/// Command GUIDs passed to IWiaItem.DeviceCommand; Refresh in WIAHelper sends
		/// WIA_CMD_SYNCHRONIZE.
		/// </summary>
		public static readonly Guid WIA_CMD_SYNCHRONIZE = new Guid(0x9B26B7B2, 0xACAD, 0x11D2, 0xA0, 0x93, 0x0, 0xC0, 0x4F, 0x72, 0xDC, 0x3C);
		public static readonly Guid WIA_CMD_TAKE_PICTURE = new Guid(0xAF933CAC, 0xACAD, 0x11D2, 0xA0, 0x93, 0x0, 0xC0, 0x4F, 0x72, 0xDC, 0x3C);

		/// <summary>
		/// Each block start is 2 plus a multiple of 1024: 2, 1026, 2050, 3074 and 4098.
		/// </summary>
		public const int WIA_DIP_FIRST = 2;
		public const int WIA_DPS_FIRST = 3074;
		public const int WIA_DPA_FIRST = 1026;
		public const int WIA_DPC_FIRST = 2050;

		public const int WIA_IPA_FIRST = 4098;
		/// <summary>
		/// The item-name ID equals WIA_IPA_FIRST. WiaItem.GetItemName reads ITEM_NAME and
		/// FILENAME_EXTENSION together, and ItemSize reads ITEM_SIZE through GetLValue.
		/// </summary>
		public const int WIA_IPA_ITEM_NAME = 4098;
		public const int WIA_IPA_FULL_ITEM_NAME = 4099;
		public const int WIA_IPA_ITEM_TIME = 4100;
		public const int WIA_IPA_FORMAT = 4106;
		public const int WIA_IPA_TYMED = 4108;
		public const int WIA_IPA_FILENAME_EXTENSION = 4123;
		public const int WIA_IPA_ITEM_SIZE = 4116;
		/// <summary>
		/// Preset spec with only ulKind set; its propid stays 0 until it is assigned.
		/// </summary>
		private static PROPSPEC pps = new PROPSPEC() { ulKind = WiaNativeMethods.PRSPEC_PROPID };

		/// <summary>
		/// One spec for each of the 16 device-info IDs in ascending order, so its length matches
		/// WIA_NUM_DIP and index i selects ID i + 2.
		/// </summary>
		private static PROPSPEC[] g_psDeviceInfo = new PROPSPEC[]
		{
			new PROPSPEC{ulKind= WiaNativeMethods.PRSPEC_PROPID, propid= WiaNativeMethods.WIA_DIP_DEV_ID},
			new PROPSPEC{ulKind= WiaNativeMethods.PRSPEC_PROPID, propid= WiaNativeMethods.WIA_DIP_VEND_DESC},
			new PROPSPEC{ulKind= WiaNativeMethods.PRSPEC_PROPID, propid= WiaNativeMethods.WIA_DIP_DEV_DESC},
			new PROPSPEC{ulKind= WiaNativeMethods.PRSPEC_PROPID, propid= WiaNativeMethods.WIA_DIP_DEV_TYPE},
			new PROPSPEC{ulKind= WiaNativeMethods.PRSPEC_PROPID, propid= WiaNativeMethods.WIA_DIP_PORT_NAME},
			new PROPSPEC{ulKind= WiaNativeMethods.PRSPEC_PROPID, propid= WiaNativeMethods.WIA_DIP_DEV_NAME},
			new PROPSPEC{ulKind= WiaNativeMethods.PRSPEC_PROPID, propid= WiaNativeMethods.WIA_DIP_SERVER_NAME},
			new PROPSPEC{ulKind= WiaNativeMethods.PRSPEC_PROPID, propid= WiaNativeMethods.WIA_DIP_REMOTE_DEV_ID},
			new PROPSPEC{ulKind= WiaNativeMethods.PRSPEC_PROPID, propid= WiaNativeMethods.WIA_DIP_UI_CLSID},
			new PROPSPEC{ulKind= WiaNativeMethods.PRSPEC_PROPID, propid= WiaNativeMethods.WIA_DIP_HW_CONFIG},
			new PROPSPEC{ulKind= WiaNativeMethods.PRSPEC_PROPID, propid= WiaNativeMethods.WIA_DIP_BAUDRATE},
			new PROPSPEC{ulKind= WiaNativeMethods.PRSPEC_PROPID, propid= WiaNativeMethods.WIA_DIP_STI_GEN_CAPABILITIES},
			new PROPSPEC{ulKind= WiaNativeMethods.PRSPEC_PROPID, propid= WiaNativeMethods.WIA_DIP_WIA_VERSION},
			new PROPSPEC{ulKind= WiaNativeMethods.PRSPEC_PROPID, propid= WiaNativeMethods.WIA_DIP_DRIVER_VERSION},
			new PROPSPEC{ulKind= WiaNativeMethods.PRSPEC_PROPID, propid= WiaNativeMethods.WIA_DIP_PNP_ID},
			new PROPSPEC{ulKind= WiaNativeMethods.PRSPEC_PROPID, propid= WiaNativeMethods.WIA_DIP_STI_DRIVER_VERSION},
		};
	}

}
