/*
 * Wraps a native drawing handle from libWord and exposes its alt text, picture and SVG data, file
 * names and kind through P/Invoke calls. Every property reads or writes the native object through
 * the instance handle, and nothing is cached on the managed side. The handle is given up through
 * Release, called by Dispose or the finalizer, after which instance holds zero. The two data
 * properties share one pattern: the native call reports a byte count and an error code, an error
 * becomes a WordException, and a returned buffer is copied into a managed array before it is
 * freed.
 */
using System;
using System.Runtime.InteropServices;

namespace Valsatia.Word
{
    [Objo.Runtime.Abstractions.ObjoExport]
    public sealed class Drawing : IDisposable
    {
        /// <summary>
        /// Native handle for the drawing; zero once Release has run.
        /// </summary>
        internal nint instance;

        [DllImport("libWord", EntryPoint = "WordDrawing_PictureData", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDrawing_PictureData(nint instance, ref int size, ref int error);
        [DllImport("libWord", EntryPoint = "WordDrawing_PictureFileName", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDrawing_PictureFileName(nint instance);
        [DllImport("libWord", EntryPoint = "WordDrawing_HasSVGRepresentation", CallingConvention = CallingConvention.Cdecl)]
        static extern byte WordDrawing_HasSVGRepresentation(nint instance);
        [DllImport("libWord", EntryPoint = "WordDrawing_IsPicture", CallingConvention = CallingConvention.Cdecl)]
        static extern byte WordDrawing_IsPicture(nint instance);
        [DllImport("libWord", EntryPoint = "WordDrawing_SetAltTextDescription", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDrawing_SetAltTextDescription(nint instance, nint value);
        [DllImport("libWord", EntryPoint = "WordDrawing_GetAltTextDescription", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDrawing_GetAltTextDescription(nint instance);
        [DllImport("libWord", EntryPoint = "WordDrawing_PictureType", CallingConvention = CallingConvention.Cdecl)]
        static extern long WordDrawing_PictureType(nint instance);
        [DllImport("libWord", EntryPoint = "WordDrawing_SVGRepresentationData", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDrawing_SVGRepresentationData(nint instance, ref int size, ref int error);
        [DllImport("libWord", EntryPoint = "WordDrawing_SVGRepresentationFileName", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDrawing_SVGRepresentationFileName(nint instance);

        internal Drawing(nint instance)
        {
            this.instance = instance;
        }
        ~Drawing()
        {
            Release();
        }
        public void Dispose()
        {
            Release();
            // Release has already run, so the finalizer would have nothing left to do.
            GC.SuppressFinalize(this);
        }
        void Release()
        {
            // Zeroing the handle after the unref call turns any later Release into a no-op, so
            // calling Dispose twice hands the handle to Word_UnRefObject only once.
            if (instance != IntPtr.Zero)
            {
                Utils.Word_UnRefObject(instance);
                instance = IntPtr.Zero;
            }
        }
        public string AltTextDescription
        {
            get { return Utils.IntPtrToStringUTF8(WordDrawing_GetAltTextDescription(instance)); }
            set
            {
                // The UTF-8 pointer is only handed out inside the callback, so the native setter
                // is called there and not after StringToUtf8IntPtr returns.
                Utils.StringToUtf8IntPtr(instance, value, (instance, nativeValue) =>
                {
                    WordDrawing_SetAltTextDescription(instance, nativeValue);
                });
            }
        }
        public bool HasSVGRepresentation
        {
            get
            {
                // The native side answers with a byte; any non-zero value reads as true.
                return WordDrawing_HasSVGRepresentation(instance) != 0;
            }
        }
        public bool IsPicture
        {
            get
            {
                return WordDrawing_IsPicture(instance) != 0;
            }
        }
        public byte[]? PictureData
        {
            get
            {
                // size and error are filled in by the native call; both start at zero, so an
                // untouched value means no bytes and no error.
                int size = 0;
                int error = 0;
                var resultData = WordDrawing_PictureData(instance, ref size, ref error);
                // The error code is checked before the pointer, so a failure throws even if a
                // pointer came back.
                if (error != 0)
                {
                    throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
                }

                // A zero pointer with no error yields null rather than an empty array.
                if (resultData == IntPtr.Zero)
                {
                    return null;
                }
                byte[] result = new byte[size];
                // The copy must come before Word_FreeBuffer: a size of 2048 allocates a 2048-byte
                // array and copies 2048 bytes from the native buffer, and only then is that buffer
                // freed.
                Marshal.Copy(resultData, result, 0, size);
                Utils.Word_FreeBuffer(resultData);
                return result;
            }
        }
        public string PictureFileName
        {
            get { return Utils.IntPtrToStringUTF8(WordDrawing_PictureFileName(instance)); }
        }
        public PictureTypes PictureType
        {
            get
            {
                // The cast does not check the value, so a number with no matching PictureTypes
                // member comes through unchanged.
                return (PictureTypes)WordDrawing_PictureType(instance);
            }
        }
        public byte[]? SVGRepresentationData
        {
            get
            {
                int size = 0;
                int error = 0;
                // Same sequence as PictureData: error first, then null for a zero pointer, then
                // copy and free.
                var resultData = WordDrawing_SVGRepresentationData(instance, ref size, ref error);
                if (error != 0)
                {
                    throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
                }

                if (resultData == IntPtr.Zero)
                {
                    return null;
                }
                byte[] result = new byte[size];
                Marshal.Copy(resultData, result, 0, size);
                Utils.Word_FreeBuffer(resultData);
                return result;
            }
        }
        public string SVGRepresentationFileName
        {
            get { return Utils.IntPtrToStringUTF8(WordDrawing_SVGRepresentationFileName(instance)); }
        }
    }
}
