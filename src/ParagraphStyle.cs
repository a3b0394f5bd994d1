/*
 * Wraps a native paragraph style as a Style subclass and exposes its alignment and its parent
 * style.
 */
using System;
using System.Runtime.InteropServices;

namespace Valsatia.Word
{
    [Objo.Runtime.Abstractions.ObjoExport]
    public class ParagraphStyle : Style
    {
        [DllImport("libWord", EntryPoint = "WordParagraphStyle_GetAlignment", CallingConvention = CallingConvention.Cdecl)]
        static extern long WordParagraphStyle_GetAlignment(nint instance);
        [DllImport("libWord", EntryPoint = "WordParagraphStyle_SetAlignment", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordParagraphStyle_SetAlignment(nint instance, long value);
        [DllImport("libWord", EntryPoint = "WordParagraphStyle_GetParentStyle", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordParagraphStyle_GetParentStyle(nint instance);

        internal ParagraphStyle(nint instance) : base(instance)
        {
        }
        public Alignments Alignment
        {
            // Alignment is sent as the enum's number widened to long and cast back without a range
            // check.
            get { return (Alignments)WordParagraphStyle_GetAlignment(instance); }
            set { WordParagraphStyle_SetAlignment(instance, (long)value); }
        }
        public ParagraphStyle? ParentStyle
        {
            get
            {
                // Each read wraps the parent handle in a new ParagraphStyle, so repeated reads
                // give distinct objects; a zero handle gives null.
                var parentInstance = WordParagraphStyle_GetParentStyle(instance);
                if (parentInstance == IntPtr.Zero)
                {
                    return null;
                }

                return new ParagraphStyle(parentInstance);
            }
        }
    }
}
