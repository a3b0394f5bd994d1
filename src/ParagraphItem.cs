/*
 * Base class for items inside a paragraph. It holds the native handle and releases it once.
 * Subclasses such as Hyperlink pass the handle to this constructor and use instance for their
 * native calls. Dispose or the finalizer calls Release, which unrefs the handle and then sets it
 * to zero so that a second call does nothing.
 */
using System;

namespace Valsatia.Word
{
    [Objo.Runtime.Abstractions.ObjoExport]
    public abstract class ParagraphItem : IDisposable
    {
        /// <summary>
        /// Shared with subclasses and with code such as Hyperlink.RemoveRun that reads another
        /// wrapper's handle.
        /// </summary>
        internal nint instance;

        internal ParagraphItem(nint instance)
        {
            this.instance = instance;
        }
        ~ParagraphItem()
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
            if (instance != IntPtr.Zero)
            {
                Utils.Word_UnRefObject(instance);
                instance = IntPtr.Zero;
            }
        }
    }
}
