/*
 * Declares the IUnknown-based COM enumerator over IWiaItem2 objects; Reset is PreserveSig with a
 * void return, so a failing HRESULT from it raises no exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace System.Windows.WIA
{
	#region Interop types
	
	[Guid("59970AF4-CD0D-44d9-AB24-52295630E582"),InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumWiaItem2
    {
        void Next(int celt, out IWiaItem2 ppIWiaItem, out int pceltFetched);
        void Skip(int celt);
        [MethodImplAttribute(MethodImplOptions.PreserveSig)]
        void Reset();
        IEnumWiaItem2 Clone();
        int GetCount();
    }

	#endregion
}
