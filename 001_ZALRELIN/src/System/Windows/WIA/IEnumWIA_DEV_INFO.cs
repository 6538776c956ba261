/*
 * Declares a COM enumerator over WIA device entries, each returned as an IWiaPropertyStorage; Next
 * fills celtFetched with how many were delivered.
 */
using System.Runtime.InteropServices;
using System;

namespace System.Windows.WIA
{
	#region Interop types

	[ComImport, InterfaceType (ComInterfaceType.InterfaceIsIUnknown), Guid ("5e38b83c-8cf1-11d1-bf92-0060081ed811")]
	public interface IEnumWIA_DEV_INFO
	{
		void Next ([In] int celt, out IWiaPropertyStorage rgelt, out int celtFetched);
		void Skip ([In] int celt);
		void Reset ();
		IEnumWIA_DEV_INFO Clone ();
		int GetCount ();
	}


#endregion
}
