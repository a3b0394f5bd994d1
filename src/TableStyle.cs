/*
 * Wraps a native table style, extending TableStylePart with row and column banding sizes, access
 * to per-part sub-styles and the parent style. Sub-parts and the parent come back as new wrapper
 * objects, and a zero handle gives null.
 */
using System;
using System.Runtime.InteropServices;
using Objo.Runtime.Abstractions;

namespace Valsatia.Word
{
    [ObjoExport]
    public class TableStyle : TableStylePart
    {
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern long WordTableStyle_GetRowBandSize(IntPtr instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTableStyle_SetRowBandSize(IntPtr instance, long value);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr WordTableStyle_TablePart(IntPtr instance, long partType, byte create);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern long WordTableStyle_GetColumnBandSize(IntPtr instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTableStyle_SetColumnBandSize(IntPtr instance, long value);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr WordTableStyle_GetParentStyle(IntPtr instance, ref int error);

        internal TableStyle(IntPtr instance) : base(instance) { }

        public long RowBandSize
        {
            get => WordTableStyle_GetRowBandSize(instance);
            set => WordTableStyle_SetRowBandSize(instance, value);
        }

        /// <summary>
        /// Clearing writes -1 as the band size rather than calling a separate native clear.
        /// </summary>
        public void ClearRowBandSize() => WordTableStyle_SetRowBandSize(instance, -1);

        /// <summary>
        /// Only positive sizes count, so both the cleared value -1 and 0 report no band size, while
        /// 2 reports one.
        /// </summary>
        public bool HasRowBandSize() => WordTableStyle_GetRowBandSize(instance) > 0;

        public TableStylePart TablePart(StylePartTypes partType, bool create)
        {
            // create is sent as 1 or 0; whichever is passed, a zero handle comes back as null, so
            // callers should check the result.
            var ptr = WordTableStyle_TablePart(instance, (long)partType, (byte)(create ? 1 : 0));
            if (ptr == IntPtr.Zero) return null;
            return new TableStylePart(ptr);
        }

        public long ColumnBandSize
        {
            get => WordTableStyle_GetColumnBandSize(instance);
            set => WordTableStyle_SetColumnBandSize(instance, value);
        }

        public TableStyle ParentStyle
        {
            get
            {
                int error = 0;
                var ptr = WordTableStyle_GetParentStyle(instance, ref error);
                // A non-zero error throws before the handle is examined; a zero handle without an
                // error means there is no parent and gives null.
                if (error != 0)
                {
                    throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
                }
                if (ptr == IntPtr.Zero) return null;
                return new TableStyle(ptr);
            }
        }
    }
}
