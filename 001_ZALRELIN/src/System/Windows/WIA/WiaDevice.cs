/*
 * Reads a device-info entry's ID and name once, in the constructor, so CreateWiaMgr can filter
 * devices by name and open them by ID.
 */
using System.Runtime.InteropServices;

namespace System.Windows.WIA
{
	public class WiaDevice
	{
		private string deviceId;
		private string deviceName;

		public WiaDevice(IWiaPropertyStorage devProp)
		{
			PROPSPEC[] ps = new PROPSPEC[8];
			PROPVARIANT[] pv = new PROPVARIANT[8];

			ps[0].ulKind = WiaNativeMethods.PRSPEC_PROPID;
			ps[0].propid = WiaNativeMethods.WIA_DIP_DEV_ID;

			ps[1].ulKind = WiaNativeMethods.PRSPEC_PROPID;
			ps[1].propid = WiaNativeMethods.WIA_DIP_DEV_NAME;

			ps[2].ulKind = WiaNativeMethods.PRSPEC_PROPID;
			ps[2].propid = WiaNativeMethods.WIA_DIP_DEV_TYPE;

			ps[3].ulKind = WiaNativeMethods.PRSPEC_PROPID;
			ps[3].propid = WiaNativeMethods.WIA_DIP_DRIVER_VERSION;

			ps[4].ulKind = WiaNativeMethods.PRSPEC_PROPID;
			ps[4].propid = WiaNativeMethods.WIA_DIP_PORT_NAME;

			ps[5].ulKind = WiaNativeMethods.PRSPEC_PROPID;
			ps[5].propid = WiaNativeMethods.WIA_DIP_SERVER_NAME;

			ps[6].ulKind = WiaNativeMethods.PRSPEC_PROPID;
			ps[6].propid = WiaNativeMethods.WIA_DIP_VEND_DESC;
			ps[7].ulKind = WiaNativeMethods.PRSPEC_PROPID;
			ps[7].propid = WiaNativeMethods.WIA_DIP_DEV_DESC;

			// Eight properties are read in one call, but only pv[0] (ID) and pv[1] (name) are
			// kept. The pv indices follow ps, so reordering ps changes which value lands where.
			devProp.ReadMultiple(ps.Length, ps, pv);

			deviceName = Marshal.PtrToStringAuto(pv[1].pszVal);
			deviceId = Marshal.PtrToStringAuto(pv[0].pszVal);
		}

		public string DeviceId
		{
			get
			{
				return deviceId;
			}
		}

		public string DeviceName
		{
			get
			{
				return deviceName;
			}
		}

	}
}
