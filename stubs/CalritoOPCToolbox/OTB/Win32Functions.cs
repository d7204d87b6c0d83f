using System;
using System.Runtime.InteropServices;

namespace Calrito.OPCToolbox.OTB
{
    /// <summary>
    /// The extern returns void, so VariantClear's HRESULT is discarded and a failed clear goes
    /// unnoticed by callers.
    /// </summary>
    internal class Win32Functions
    {       
        #region Ole32
        /// <summary>
        /// Clears a variant pointer.
        /// </summary>
        /// <param name="pVariant">Pointer to variant to clear.</param>
        [DllImport("oleaut32.dll", EntryPoint = "VariantClear")]
                static public extern void VariantClear(
                        IntPtr pVariant);
        
        #endregion
    }
}
