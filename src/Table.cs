/*
 * Wraps a native table handle and forwards width, row, column, cell, border, background and style
 * operations to libWord exports that take the handle as their first argument. Enum arguments are
 * cast to long for each call. Returned handles are wrapped in TableRow, TableCell, TableBorder or
 * TableStyle objects, and a zero handle surfaces as null. Calls with an error out-parameter turn a
 * non-zero code into a WordException carrying the native description. Colours cross the boundary
 * as four doubles and are scaled to and from the 0-255 channels of ObjoColour.
 */
using System;
using System.Runtime.InteropServices;
using Objo.Runtime.Abstractions;

namespace Valsatia.Word
{
    [ObjoExport]
    public class Table : DocumentItem
    {
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern long WordTable_WidthMode(IntPtr instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern long WordTable_GetColumnCount(IntPtr instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern long WordTable_GetRowCount(IntPtr instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern double WordTable_TableWidth(IntPtr instance, long unit);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTable_SetTableWidth(IntPtr instance, long mode, long unit, double value);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr WordTable_RowAt(IntPtr instance, long index);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern double WordTable_GetColumnWidth(IntPtr instance, long index, long unit, ref int error);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTable_SetColumnWidth(IntPtr instance, long index, long unit, double value, ref int error);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTable_GetBackgroundColor(IntPtr instance, ref double r, ref double g, ref double b, ref double a, ref byte hasBackColor);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTable_SetBackgroundColor(IntPtr instance, double r, double g, double b, double a);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTable_ClearBackgroundColor(IntPtr instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr WordTable_GetBorder(IntPtr instance, long partType);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr WordTable_CellAt(IntPtr instance, long column, long row);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr WordTable_AppendRow(IntPtr instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTable_RemoveRow(IntPtr instance, IntPtr rowInstance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr WordTable_GetStyle(IntPtr instance, ref int error);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTable_SetStyle(IntPtr instance, IntPtr styleInstance);

        /// <summary>
        /// The handle goes to the base constructor and is read back as instance in every native
        /// call below.
        /// </summary>
        internal Table(IntPtr instance) : base(instance) { }

        public TableWidthModes WidthMode => (TableWidthModes)WordTable_WidthMode(instance);
        public long ColumnCount => WordTable_GetColumnCount(instance);
        public long RowCount => WordTable_GetRowCount(instance);

        public double TableWidth(Units unit) => WordTable_TableWidth(instance, (long)unit);

        public void SetTableWidth(TableWidthModes mode, Units unit, double value)
        {
            WordTable_SetTableWidth(instance, (long)mode, (long)unit, value);
        }

        public TableRow Row(long index)
        {
            // Each call yields a new TableRow around the returned handle, so two calls for the
            // same index give two wrappers that each release their own handle when disposed or
            // finalized.
            var ptr = WordTable_RowAt(instance, index);
            if (ptr == IntPtr.Zero) return null;
            return new TableRow(ptr);
        }

        public TableCell Cell(long column, long row)
        {
            // Column comes before row in this signature, so Cell(2, 0) asks for column 2 of row 0.
            var ptr = WordTable_CellAt(instance, column, row);
            if (ptr == IntPtr.Zero) return null;
            return new TableCell(ptr);
        }

        public TableRow AppendRow()
        {
            // A zero handle from the native append comes back as null rather than as an exception,
            // so callers must check the result.
            var ptr = WordTable_AppendRow(instance);
            if (ptr == IntPtr.Zero) return null;
            return new TableRow(ptr);
        }

        public void RemoveRow(TableRow rowToRemove)
        {
            // A null row is silently ignored; otherwise the row's handle is passed across, and the
            // TableRow object still holds that handle afterwards and releases it on its own
            // disposal.
            if (rowToRemove == null) return;
            WordTable_RemoveRow(instance, rowToRemove.instance);
        }

        public ObjoColour BackgroundColor
        {
            get
            {
                double r = 0, g = 0, b = 0, a = 0;
                byte hasColor = 0;
                WordTable_GetBackgroundColor(instance, ref r, ref g, ref b, ref a, ref hasColor);
                // With no colour set, the getter returns 255 in the slot the next line fills with
                // alpha and zeros elsewhere, so an unset background reads like a real colour;
                // HasBackgroundColor tells the two apart.
                if (hasColor == 0) return new ObjoColour(255, 0, 0, 0);
                // Channels arrive as fractions and are scaled by 255 with a truncating cast, so
                // 0.5 becomes 127, not 128.
                return new ObjoColour((byte)(a * 255), (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
            }
            // Each channel is divided by 255.0, so 255 is sent as 1.0 and 128 as about 0.502.
            set => WordTable_SetBackgroundColor(instance, value.Red / 255.0, value.Green / 255.0, value.Blue / 255.0, value.Alpha / 255.0);
        }

        public bool HasBackgroundColor
        {
            get
            {
                double r = 0, g = 0, b = 0, a = 0;
                byte hasColor = 0;
                // Makes the same native call as the BackgroundColor getter but reads only the
                // presence flag.
                WordTable_GetBackgroundColor(instance, ref r, ref g, ref b, ref a, ref hasColor);
                return hasColor != 0;
            }
        }

        public void ClearBackgroundColor() => WordTable_ClearBackgroundColor(instance);

        public TableBorder Border(BorderParts type)
        {
            var ptr = WordTable_GetBorder(instance, (long)type);
            if (ptr == IntPtr.Zero) return null;
            return new TableBorder(ptr);
        }

        public double ColumnWidth(long index, Units unit)
        {
            // The native side writes a non-zero code into error on failure; the description looked
            // up for that code becomes the exception message, or an empty message if none comes
            // back.
            int error = 0;
            var result = WordTable_GetColumnWidth(instance, index, (long)unit, ref error);
            if (error != 0)
            {
                throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
            }
            return result;
        }

        /// <summary>
        /// Setter counterpart of the ColumnWidth getter above, taking the value in the given unit
        /// and handling errors the same way.
        /// </summary>
        [ObjoAssigns]
        public void ColumnWidth(long index, Units unit, double value)
        {
            int error = 0;
            WordTable_SetColumnWidth(instance, index, (long)unit, value, ref error);
            if (error != 0)
            {
                throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
            }
        }

        public TableStyle Style
        {
            get
            {
                int error = 0;
                // The error code is checked before the handle, so a failure throws even if a
                // handle came back, while a zero handle with no error means there is no style and
                // gives null.
                var ptr = WordTable_GetStyle(instance, ref error);
                if (error != 0)
                {
                    throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
                }
                if (ptr != IntPtr.Zero) return new TableStyle(ptr);
                return null;
            }
            set
            {
                // Assigning null is ignored and leaves the current style in place; this setter has
                // no path that removes a style.
                if (value != null)
                {
                    WordTable_SetStyle(instance, value.instance);
                }
            }
        }
    }
}
