/*
 * Wraps a native bookmark handle whose lifetime ends through Dispose or the finalizer, both of
 * which go through Release. The Name getter converts the UTF-8 string returned by the native
 * getter. The setter hands the value to Utils.StringToUtf8IntPtr, and the native setter is called
 * from its callback. A non-zero error code is turned into a WordException carrying the native
 * error description.
 */
using System;
using System.Runtime.InteropServices;

namespace Valsatia.Word;

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public sealed class Bookmark : IDisposable
{
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    extern static IntPtr WordBookmark_GetName(IntPtr instance);
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    extern static void WordBookmark_SetName(IntPtr instance, IntPtr value, ref int error);
    
    internal IntPtr instance = IntPtr.Zero;
    internal Bookmark(IntPtr instance)
    {
        this.instance = instance;
    }
    ~Bookmark() { Release(); }
    public void Dispose() { Release(); GC.SuppressFinalize(this); }
    /// <summary>
    /// The handle is zeroed after being unreferenced, so a later Dispose or finalizer call finds
    /// IntPtr.Zero and does not unreference it twice.
    /// </summary>
    private void Release() {
        if(this.instance != IntPtr.Zero)
        {
            Utils.Word_UnRefObject(this.instance);
            this.instance = IntPtr.Zero;
        }
    }

    public string Name
    {
        get {
            return Utils.IntPtrToStringUTF8(WordBookmark_GetName(this.instance));
        }
        set {
            // The native setter only sees the converted pointer inside this callback, so the error
            // check has to happen here too.
            Utils.StringToUtf8IntPtr(this.instance, value, (instance, nativeValue) =>
            {
                int error = 0;
                WordBookmark_SetName(instance, nativeValue, ref error);
                if(error != 0)
                {
                    throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
                }
            });
        }
    }
}
