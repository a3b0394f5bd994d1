/*
 * Exposes a style's parent character style through a native lookup. A non-zero error code throws a
 * WordException with the native error description.
 */
using System;
using System.Runtime.InteropServices;

namespace Valsatia.Word;

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public class CharacterStyle : Style
{
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    extern static IntPtr WordCharacterStyle_GetParentStyle(IntPtr instance, ref int error);

    internal CharacterStyle(IntPtr handle) : base(handle)
    {
    }

    public CharacterStyle? ParentStyle
    {
        get
        {
            int error = 0;
            var ptr = WordCharacterStyle_GetParentStyle(this.instance, ref error);
            if(error != 0)
            {
                throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
            }
            
            // A zero pointer with no error means there is no parent, which is returned as null.
            return ptr == IntPtr.Zero ? null : new CharacterStyle(ptr);
        }
    }
}
