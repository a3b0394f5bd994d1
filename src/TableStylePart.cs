/*
 * Wraps a native table style part, extending StylePart with borders, a background colour and a
 * cell vertical alignment, each read or written through libWord calls that take the handle first.
 * TableStyle derives from this class, so these members apply to a whole table style as well as to
 * its parts.
 */
using System;
using System.Runtime.InteropServices;
using Objo.Runtime.Abstractions;

namespace Valsatia.Word
{
    [ObjoExport]
    public class TableStylePart : StylePart
    {
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern long WordTableStylePart_GetCellVerticalAlignment(IntPtr instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTableStylePart_SetCellVerticalAlignment(IntPtr instance, long value);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr WordTableStylePart_GetBorder(IntPtr instance, long partType);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTableStylePart_GetBackgroundColor(IntPtr instance, ref double r, ref double g, ref double b, ref double a, ref byte hasBackColor);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTableStylePart_SetBackgroundColor(IntPtr instance, double r, double g, double b, double a);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTableStylePart_ClearBackgroundColor(IntPtr instance);

        internal TableStylePart(IntPtr instance) : base(instance) { }

        public TableBorder Border(BorderParts type)
        {
            // A new TableBorder is made on each call, and a zero handle gives null.
            var ptr = WordTableStylePart_GetBorder(instance, (long)type);
            if (ptr == IntPtr.Zero) return null;
            return new TableBorder(ptr);
        }

        public ObjoColour BackgroundColor
        {
            get
            {
                double r = 0, g = 0, b = 0, a = 0;
                byte hasColor = 0;
                WordTableStylePart_GetBackgroundColor(instance, ref r, ref g, ref b, ref a, ref hasColor);
                // Without a colour, 255 fills the slot the next line uses for alpha and the
                // channels are zero, so check HasBackgroundColor to tell this apart from a real
                // colour.
                if (hasColor == 0) return new ObjoColour(255, 0, 0, 0);
                // Fractions are scaled by 255 and truncated, so 0.1 gives 25.5 and becomes 25.
                return new ObjoColour((byte)(a * 255), (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
            }
            // Each channel is sent divided by 255.0, so 255 becomes 1.0.
            set => WordTableStylePart_SetBackgroundColor(instance, value.Red / 255.0, value.Green / 255.0, value.Blue / 255.0, value.Alpha / 255.0);
        }

        public void ClearBackgroundColor() => WordTableStylePart_ClearBackgroundColor(instance);

        public bool HasBackgroundColor
        {
            get
            {
                double r = 0, g = 0, b = 0, a = 0;
                byte hasColor = 0;
                WordTableStylePart_GetBackgroundColor(instance, ref r, ref g, ref b, ref a, ref hasColor);
                // This native flag reports presence, so non-zero means a colour is set.
                return hasColor != 0;
            }
        }

        public TableCellVerticalAlignments CellVerticalAlignment
        {
            get => (TableCellVerticalAlignments)WordTableStylePart_GetCellVerticalAlignment(instance);
            set => WordTableStylePart_SetCellVerticalAlignment(instance, (long)value);
        }
    }
}
