/*
 * Wraps a native hyperlink handle as a ParagraphItem and gives access to its tooltip and to the
 * runs inside it. Strings go to native code as UTF-8 through Utils.StringToUtf8IntPtr, and the
 * native call is made inside its callback. Runs are wrapped in new Run objects on each call, and a
 * zero handle from native code becomes null.
 */
using System;
using System.Runtime.InteropServices;

namespace Valsatia.Word
{
    [Objo.Runtime.Abstractions.ObjoExport]
    public class Hyperlink : ParagraphItem
    {
        [DllImport("libWord", EntryPoint = "WordHyperlink_RunAt", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordHyperlink_RunAt(nint instance, long index);
        [DllImport("libWord", EntryPoint = "WordHyperlink_AppendRun", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordHyperlink_AppendRun(nint instance, nint value);
        [DllImport("libWord", EntryPoint = "WordHyperlink_RemoveRun", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordHyperlink_RemoveRun(nint instance, nint runToRemove);
        [DllImport("libWord", EntryPoint = "WordHyperlink_GetTooltip", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordHyperlink_GetTooltip(nint instance);
        [DllImport("libWord", EntryPoint = "WordHyperlink_SetTooltip", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordHyperlink_SetTooltip(nint instance, nint value);

        internal Hyperlink(nint instance) : base(instance)
        {
        }
        public string Tooltip
        {
            get { return Utils.IntPtrToStringUTF8(WordHyperlink_GetTooltip(instance)); }
            set
            {
                // The native tooltip setter runs inside the callback because that is where the
                // converted UTF-8 pointer is available.
                Utils.StringToUtf8IntPtr(instance, value, (nint instance, nint nativeData) =>
                {
                    WordHyperlink_SetTooltip(instance, nativeData);
                });
            }
        }
        /// <summary>
        /// Each call wraps the returned handle in a new Run, so two calls with the same index give
        /// distinct objects; a zero handle gives null.
        /// </summary>
        public Run? Run(long index)
        {
            Run? result = null;
            var runPtr = WordHyperlink_RunAt(instance, index);
            if (runPtr != IntPtr.Zero)
            {
                result = new Run(runPtr);
            }
            return result;
        }

        public Run? AppendRun(string value)
        {
            Run? result = null;
            // result is only assigned inside the callback, so it is still null afterwards when the
            // native call returns a zero handle.
            Utils.StringToUtf8IntPtr(instance, value, (nint instance, nint nativeData) =>
            {
                var runPtr = WordHyperlink_AppendRun(instance, nativeData);
                if (runPtr != IntPtr.Zero)
                {
                    result = new Run(runPtr);
                }
            });
            return result;
        }

        public void RemoveRun(Run? runToRemove)
        {
            // A null run is ignored and no native call is made.
            if (runToRemove != null)
            {
                // Only the run's native handle is passed; the managed Run object is left as it is.
                WordHyperlink_RemoveRun(instance, runToRemove.instance);
            }
        }
    }
}
