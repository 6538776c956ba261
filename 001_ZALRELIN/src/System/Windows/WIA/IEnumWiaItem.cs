/*
 * Declares the IUnknown-based COM enumerator over WIA items; Reset is marked PreserveSig with a
 * void return, so its failure HRESULT raises no exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace System.Windows.WIA
{
	#region Interop types
	
	[Guid ("5e8383fc-3391-11d2-9a33-00c04fa36145"), InterfaceType (ComInterfaceType.InterfaceIsIUnknown)]
	public interface IEnumWiaItem
	{
		void Next (int celt, out IWiaItem ppIWiaItem, out int pceltFetched);
		void Skip (int celt);
		[MethodImpl (MethodImplOptions.PreserveSig)]
		void Reset ();
		IEnumWiaItem Clone ();
		int GetCount ();
	}
	
	#endregion
}
