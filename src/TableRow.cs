/*
 * Wraps a native table row handle and owns one reference to it, released once through
 * Word_UnRefObject from Dispose or the finalizer. Through that handle it reads cells, the row's
 * column count and the repeat-as-header flag.
 */
using System;
using System.Runtime.InteropServices;
using Objo.Runtime.Abstractions;

namespace Valsatia.Word
{
    [ObjoExport]
    public class TableRow : IDisposable
    {
        internal IntPtr instance;

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr WordTableRow_CellAt(IntPtr row, long index);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern long WordTableRow_GetColumnCount(IntPtr row);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern byte WordTableRow_GetRepeatAsHeaderRow(IntPtr row);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        private static extern void WordTableRow_SetRepeatAsHeaderRow(IntPtr row, byte value);

        internal TableRow(IntPtr instance)
        {
            this.instance = instance;
        }

        ~TableRow()
        {
            Release();
        }

        public void Dispose()
        {
            Release();
            GC.SuppressFinalize(this);
        }

        private void Release()
        {
            if (instance != IntPtr.Zero)
            {
                Utils.Word_UnRefObject(instance);
                // Zeroing the handle means a Dispose followed by the finalizer, or repeated
                // Dispose calls, release only once.
                instance = IntPtr.Zero;
            }
        }

        public TableCell Cell(long index)
        {
            // Each call returns a new TableCell around the handle, or null when the native side
            // returns zero.
            var ptr = WordTableRow_CellAt(instance, index);
            if (ptr == IntPtr.Zero) return null;
            return new TableCell(ptr);
        }

        public long ColumnCount => WordTableRow_GetColumnCount(instance);

        public bool RepeatAsHeaderRow
        {
            get => WordTableRow_GetRepeatAsHeaderRow(instance) != 0;
            // The flag crosses as a byte, 1 for true and 0 for false; any non-zero byte reads back
            // as true.
            set => WordTableRow_SetRepeatAsHeaderRow(instance, (byte)(value ? 1 : 0));
        }
    }
}
