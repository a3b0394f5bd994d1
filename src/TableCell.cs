/*
 * Wraps a native table cell handle on top of Container and exposes the cell's borders, background
 * colour and vertical alignment through libWord calls that take the handle first. Borders come
 * back as new TableBorder objects, or null for a zero handle. Colours are scaled between the 0-255
 * ObjoColour channels and the native fractions.
 */
using System;
using System.Runtime.InteropServices;
using Objo.Runtime.Abstractions;

namespace Valsatia.Word
{
    [ObjoExport]
    public class TableCell : Container
    {
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr WordTableCell_GetBorder(IntPtr instance, long partType);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTableCell_GetBackgroundColor(IntPtr instance, ref double r, ref double g, ref double b, ref double a, ref byte isEmpty);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTableCell_SetBackgroundColor(IntPtr instance, double r, double g, double b, double a);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTableCell_ClearBackgroundColor(IntPtr instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern long WordTableCell_GetVerticalAlignment(IntPtr instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTableCell_SetVerticalAlignment(IntPtr instance, long value);

        internal TableCell(IntPtr instance) : base(instance) { }

        public TableBorder Border(BorderParts type)
        {
            var ptr = WordTableCell_GetBorder(instance, (long)type);
            if (ptr == IntPtr.Zero) return null;
            return new TableBorder(ptr);
        }

        public ObjoColour BackgroundColor
        {
            get
            {
                double r = 0, g = 0, b = 0, a = 0;
                // This native flag reports emptiness, the reverse of the table and style-part
                // getters: non-zero means no colour, and the getter then returns 255 in the alpha
                // slot with zero channels.
                byte empty = 0;
                WordTableCell_GetBackgroundColor(instance, ref r, ref g, ref b, ref a, ref empty);
                if (empty != 0) return new ObjoColour(255, 0, 0, 0);
                // Scaling truncates, so 0.25 gives 63.75 and becomes 63.
                return new ObjoColour((byte)(a * 255), (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
            }
            set => WordTableCell_SetBackgroundColor(instance, value.Red / 255.0, value.Green / 255.0, value.Blue / 255.0, value.Alpha / 255.0);
        }

        public bool HasBackgroundColor
        {
            get
            {
                double r = 0, g = 0, b = 0, a = 0;
                byte empty = 0;
                WordTableCell_GetBackgroundColor(instance, ref r, ref g, ref b, ref a, ref empty);
                // True only when the empty flag is zero.
                return empty == 0;
            }
        }

        public void ClearBackgroundColor() => WordTableCell_ClearBackgroundColor(instance);

        public TableCellVerticalAlignments VerticalAlignment
        {
            // The native long is cast straight to the enum without a range check, so an unexpected
            // number gives an undefined enum value rather than an error.
            get => (TableCellVerticalAlignments)WordTableCell_GetVerticalAlignment(instance);
            set => WordTableCell_SetVerticalAlignment(instance, (long)value);
        }
    }
}
