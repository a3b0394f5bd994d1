/*
 * Wraps a native list-indent handle and reads back whether it is abstract, its numbering type and
 * its level. Dispose or the finalizer calls Release, which unrefs the handle and then zeroes it.
 */
using System;
using System.Runtime.InteropServices;

namespace Valsatia.Word
{
    [Objo.Runtime.Abstractions.ObjoExport]
    public sealed class ListIndent : IDisposable
    {
        /// <summary>
        /// Native handle for the list indent; Paragraph.SetListIndent reads it directly, and it is
        /// zero after Release.
        /// </summary>
        internal nint instance;
        [DllImport("libWord", EntryPoint = "WordListIndent_IsAbstract", CallingConvention = CallingConvention.Cdecl)]
        static extern byte WordListIndent_IsAbstract(nint instance);
        [DllImport("libWord", EntryPoint = "WordListIndent_Type", CallingConvention = CallingConvention.Cdecl)]
        static extern long WordListIndent_Type(nint instance);
        [DllImport("libWord", EntryPoint = "WordListIndent_Level", CallingConvention = CallingConvention.Cdecl)]
        static extern long WordListIndent_Level(nint instance);

        internal ListIndent(nint instance)
        {
            this.instance = instance;
        }
        ~ListIndent()
        {
            Release();
        }
        public void Dispose()
        {
            Release();
            GC.SuppressFinalize(this);
        }
        void Release()
        {
            // Zeroing instance after Word_UnRefObject keeps a second Dispose from releasing the
            // handle again.
            if (instance != IntPtr.Zero)
            {
                Utils.Word_UnRefObject(instance);
                instance = IntPtr.Zero;
            }
        }
        public bool IsAbstract
        {
            get
            {
                // Any non-zero byte from native code reads as true.
                return WordListIndent_IsAbstract(instance) != 0;
            }
        }
        public NumberingTypes Type
        {
            get
            {
                // The long from native code is cast without checking, so values outside
                // NumberingTypes pass through unchanged.
                return (NumberingTypes)WordListIndent_Type(instance);
            }
        }
        public long Level
        {
            get
            {
                return WordListIndent_Level(instance);
            }
        }
    }
}
