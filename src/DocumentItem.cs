/*
 * Base for objects that wrap a libWord handle. The handle is stored at construction and released
 * at most once through Word_UnRefObject, either by Dispose or, if Dispose was never called, by the
 * finalizer. The public methods insert page breaks, section breaks and new paragraphs before or
 * after the wrapped item by passing its handle to the matching native call.
 */
using System.Runtime.InteropServices;
using Objo.Runtime.Abstractions;

namespace Valsatia.Word
{
    [ObjoExport]
    public abstract class DocumentItem : IDisposable
    {
        /// <summary>
        /// Zero means no handle is held or it was already released. Internal so Document can pass
        /// another item's handle, as with bookmark.instance and basedOn.instance.
        /// </summary>
        internal nint instance = nint.Zero;

        ~DocumentItem()    
        {
            Release();
        }

        public void Dispose()
        {
            Release();

            // After Dispose has released the handle, the finalizer is no longer needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Resetting instance to zero after the unref makes a later Release a no-op, whether it
        /// comes from a repeated Dispose or from the finalizer.
        /// </summary>
        private void Release()
        {
            if (instance != nint.Zero)
            {
                Word_UnRefObject(instance);
                instance = nint.Zero;
            }
        }
        #region DLL Imports

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocumentItem_InsertParagraphBefore(nint instance, nint value);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocumentItem_InsertParagraphAfter(nint instance, nint value);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocumentItem_InsertPageBreakAfter(nint instance);
        
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocumentItem_InsertPageBreakBefore(nint instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocumentItem_InsertSectionBreakBefore(nint instance, Int64 type);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocumentItem_InsertSectionBreakAfter(nint instance, Int64 type);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void Word_UnRefObject(nint instance);

        #endregion

        internal DocumentItem(nint instance)
        {
            this.instance = instance;
        }

        public void InsertPageBreakAfter()
        {
            WordDocumentItem_InsertPageBreakAfter(instance);
        }

        public void InsertPageBreakBefore()
        {
            WordDocumentItem_InsertPageBreakBefore(instance);
        }
        
        /// <summary>
        /// A zero pointer from libWord leaves the result null instead of producing a Paragraph.
        /// </summary>
        public Paragraph? InsertParagraphBefore(string value)
        {
            Paragraph? result = null;
            Utils.StringToUtf8IntPtr(instance, value, (instance, nativeData) => {
                var paragraphInstance = WordDocumentItem_InsertParagraphBefore(instance, nativeData);
                if (paragraphInstance != nint.Zero)
                {
                    result = new Paragraph(paragraphInstance);
                }
            });
            return result;
        }

        public Paragraph? InsertParagraphAfter(string value)
        {
            Paragraph? result = null;
            Utils.StringToUtf8IntPtr(instance, value, (instance, nativeData) => {
                var paragraphInstance = WordDocumentItem_InsertParagraphAfter(instance, nativeData);
                if (paragraphInstance != nint.Zero)
                {
                    result = new Paragraph(paragraphInstance);
                }
            });
            return result;
        }

        public void InsertSectionBreakBefore(SectionBreakTypes type)
        {
            // The enum travels as its numeric value widened to Int64.
            WordDocumentItem_InsertSectionBreakBefore(instance, (Int64)type);
        }

        public void InsertSectionBreakAfter(SectionBreakTypes type)
        {
            WordDocumentItem_InsertSectionBreakAfter(instance, (Int64)type);
        }
    }
}
