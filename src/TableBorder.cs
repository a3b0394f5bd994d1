/*
 * Wraps a native border handle and owns one reference to it, released through Word_UnRefObject by
 * either Dispose or the finalizer. It reads the border's style, size, spacing, presence and
 * colour, and sets the style with or without an explicit colour, turning native error codes into
 * WordException.
 */
using System;
using System.Runtime.InteropServices;
using Objo.Runtime.Abstractions;

namespace Valsatia.Word
{
    [ObjoExport]
    public class TableBorder : IDisposable
    {
        /// <summary>
        /// Set to zero once released, which keeps Release from unreferencing the same handle twice.
        /// </summary>
        internal IntPtr instance;

        internal TableBorder(IntPtr instance)
        {
            this.instance = instance;
        }

        ~TableBorder()
        {
            Release();
        }

        public void Dispose()
        {
            Release();
            // Release has already given up the handle, so the finalizer is suppressed; calling
            // Dispose again is harmless because Release checks for zero.
            GC.SuppressFinalize(this);
        }

        private void Release()
        {
            if (instance != IntPtr.Zero)
            {
                Utils.Word_UnRefObject(instance);
                instance = IntPtr.Zero;
            }
        }

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern byte WordTableBorder_GetSpace(IntPtr instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern long WordTableBorder_GetBorderStyle(IntPtr instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern byte WordTableBorder_GetExists(IntPtr instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern byte WordTableBorder_GetSize(IntPtr instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTableBorder_SetBorderStyle1(IntPtr instance, long value, byte size, byte space, ref int error);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTableBorder_SetBorderStyle2(IntPtr instance, long value, byte size, byte space, double r, double g, double b, double a, ref int error);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern byte WordTableBorder_GetColorIsAuto(IntPtr instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTableBorder_GetColorValue(IntPtr instance, ref double r, ref double g, ref double b, ref double a);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTableBorder_Remove(IntPtr instance);

        public void SetBorderStyle(BorderStyle style, long size, long space)
        {
            int error = 0;
            // size and space are narrowed to bytes, so only their low eight bits reach native
            // code: in the default unchecked context a size of 300 arrives as 44.
            WordTableBorder_SetBorderStyle1(instance, (long)style, (byte)size, (byte)space, ref error);
            if (error != 0)
            {
                throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
            }
        }

        public void SetBorderStyle(BorderStyle style, long size, long space, ObjoColour colorValue)
        {
            int error = 0;
            // Colour channels go across as fractions of 255, so a channel of 51 is sent as 0.2.
            WordTableBorder_SetBorderStyle2(instance, (long)style, (byte)size, (byte)space, colorValue.Red / 255.0, colorValue.Green / 255.0, colorValue.Blue / 255.0, colorValue.Alpha / 255.0, ref error);
            if (error != 0)
            {
                throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
            }
        }

        /// <summary>
        /// ColorValue does not consult this flag and returns whatever channels the native side
        /// reports, so read the two together.
        /// </summary>
        public bool ColorIsAuto => WordTableBorder_GetColorIsAuto(instance) != 0;

        public ObjoColour ColorValue
        {
            get
            {
                double r = 0, g = 0, b = 0, a = 0;
                WordTableBorder_GetColorValue(instance, ref r, ref g, ref b, ref a);
                // The cast truncates, so a channel reported as 0.999 becomes 254.
                return new ObjoColour((byte)(a * 255), (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
            }
        }

        public bool Exists => WordTableBorder_GetExists(instance) != 0;
        /// <summary>
        /// Size and Space come back as bytes widened to long, so they fall between 0 and 255.
        /// </summary>
        public long Size => WordTableBorder_GetSize(instance);
        public long Space => WordTableBorder_GetSpace(instance);
        public BorderStyle Style => (BorderStyle)WordTableBorder_GetBorderStyle(instance);

        public void Remove() => WordTableBorder_Remove(instance);
    }
}
