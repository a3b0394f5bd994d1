/*
 * Wraps a native paragraph handle so callers can read its text, counts, page-break flag and
 * alignment, set its indents and list indent, and append runs, hyperlinks, shapes and shape
 * groups. Every member calls straight into libWord with the instance handle inherited from
 * DocumentItem, so values are read fresh each time. Strings are passed as UTF-8 through
 * Utils.StringToUtf8IntPtr, and the native call runs inside its callback because the converted
 * pointer is only handed out there. A native error code becomes a WordException with the text from
 * Utils.Word_GetErrorDescription, and a zero handle becomes null except in AppendHyperlink, which
 * throws.
 */
using System;
using System.Runtime.InteropServices;

namespace Valsatia.Word
{
    [Objo.Runtime.Abstractions.ObjoExport]
    public sealed class Paragraph : DocumentItem
    {
        [DllImport("libWord", EntryPoint = "WordParagraph_GetText", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordParagraph_GetText(nint instance);
        [DllImport("libWord", EntryPoint = "WordParagraph_IsPageBreak", CallingConvention = CallingConvention.Cdecl)]
        static extern byte WordParagraph_IsPageBreak(nint instance);
        [DllImport("libWord", EntryPoint = "WordParagraph_GetAlignment", CallingConvention = CallingConvention.Cdecl)]
        static extern long WordParagraph_GetAlignment(nint instance);
        [DllImport("libWord", EntryPoint = "WordParagraph_SetAlignment", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordParagraph_SetAlignment(nint instance, long value);
        [DllImport("libWord", EntryPoint = "WordParagraph_RunCount", CallingConvention = CallingConvention.Cdecl)]
        static extern long WordParagraph_RunCount(nint instance);

        

        [DllImport("libWord", EntryPoint = "WordParagraph_LogicalRunCount", CallingConvention = CallingConvention.Cdecl)]
        static extern long WordParagraph_LogicalRunCount(nint instance);

        [DllImport("libWord", EntryPoint = "WordParagraph__ParagraphItemCount", CallingConvention = CallingConvention.Cdecl)]
        static extern long WordParagraph__ParagraphItemCount(nint instance);

     

        /// <summary>
        /// The shape entry points take four doubles x, y, cx and cy plus an EmuUnits value passed
        /// as a long, and report failure through error.
        /// </summary>
        [DllImport("libWord", EntryPoint = "WordParagraph_AppendShape", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordParagraph_AppendShape(nint paragraph, long shapeType, double x, double y, double cx, double cy, long emuUnit, ref int error);

        [DllImport("libWord", EntryPoint = "WordParagraph_GetLeftIndent", CallingConvention = CallingConvention.Cdecl)]
        static extern double WordParagraph_GetLeftIndent(nint instance, long unit);
        [DllImport("libWord", EntryPoint = "WordParagraph_SetLeftIndent", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordParagraph_SetLeftIndent(nint instance, long unit, double value);
        [DllImport("libWord", EntryPoint = "WordParagraph_GetRightIndent", CallingConvention = CallingConvention.Cdecl)]
        static extern double WordParagraph_GetRightIndent(nint instance, long unit);
        [DllImport("libWord", EntryPoint = "WordParagraph_SetRightIndent", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordParagraph_SetRightIndent(nint instance, long unit, double value);
        [DllImport("libWord", EntryPoint = "WordParagraph_GetFirstLineIndent", CallingConvention = CallingConvention.Cdecl)]
        static extern double WordParagraph_GetFirstLineIndent(nint instance, long unit);
        [DllImport("libWord", EntryPoint = "WordParagraph_SetFirstLineIndent", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordParagraph_SetFirstLineIndent(nint instance, long unit, double value);



        [DllImport("libWord", EntryPoint = "WordParagraph_AppendShapeGroup", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordParagraph_AppendShapeGroup(nint paragraph, long shapeType, double x, double y, double cx, double cy, long emuUnit, ref int error);
        [DllImport("libWord", EntryPoint = "WordParagraph_AppendRun", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordParagraph_AppendRun(nint paragraph, nint value);
        [DllImport("libWord", EntryPoint = "WordParagraph_RunAt", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordParagraph_RunAt(nint paragraph, long index);
        [DllImport("libWord", EntryPoint = "WordParagraph_AppendHyperlink", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordParagraph_AppendHyperlink(nint paragraph, nint value, nint address, ref int error);
        [DllImport("libWord", EntryPoint = "WordParagraph_SetListIndent", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordParagraph_SetListIndent(nint paragraph, nint value, long level, ref int error);

        [DllImport("libWord", EntryPoint = "WordParagraph_AppendShapeGroupRun", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordParagraph_AppendShapeGroupRun(nint paragraph, long shapeType, double x, double y, double cx, double cy, long emuUnit, ref int error);
        [DllImport("libWord", EntryPoint = "WordParagraph_AppendShapeRun", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordParagraph_AppendShapeRun(nint paragraph, long shapeType, double x, double y, double cx, double cy, long emuUnit, ref int error);
        internal Paragraph(nint instance) : base(instance)
        {
        }

        /// <summary>
        /// Each count is queried from native code on every read; nothing is cached.
        /// </summary>
        public long RunCount
        {
            get { return WordParagraph_RunCount(instance); }
        }
        public long LogicalRunCount
        {
            get { return WordParagraph_LogicalRunCount(instance); }
        }
        public long ParagraphItemCount
        {
            get { return WordParagraph__ParagraphItemCount(instance); }
        }
        /// <summary>
        /// The setter sends the enum's number widened to long, and the getter casts the native
        /// value back without a range check.
        /// </summary>
        public Alignments Alignment
        {
            get { return (Alignments)WordParagraph_GetAlignment(instance); }
            set { WordParagraph_SetAlignment(instance, (long)value); }
        }
        public bool IsPageBreak
        {
            get
            {
                return WordParagraph_IsPageBreak(instance) != 0;
            }
        }
        public string Text
        {
            get { return Utils.IntPtrToStringUTF8(WordParagraph_GetText(instance)); }
        }
        public Run? AppendRun(string value)
        {
            // runInstance starts at zero and is set only inside the callback, so a zero handle
            // left after the conversion returns null.
            nint runInstance = IntPtr.Zero;
            Utils.StringToUtf8IntPtr(instance, value, (nint instance, nint nativeData) =>
            {
                runInstance = WordParagraph_AppendRun(instance, nativeData);
            });
            if (runInstance == IntPtr.Zero)
            {
                return null;
            }
            return new Run(runInstance);
        }
        public Run? Run(long index)
        {
            // Each call wraps the handle in a new Run, and a zero handle gives null.
            var runInstance = WordParagraph_RunAt(instance, index);
            if (runInstance == IntPtr.Zero)
            {
                return null;
            }
            return new Run(runInstance);
        }
        public Shape? AppendShape(ShapeTypes shapeType, double x, double y, double cx, double cy, EmuUnits unit)
        {
            int error = 0;
            // Unlike AppendShapeRun, the error code is checked first, so a reported error throws
            // whatever handle came back.
            var resultInstance = WordParagraph_AppendShape(instance, (long)shapeType, x, y, cx, cy, (long)unit, ref error);
            if (error != 0)
            {
                throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
            }
            // A zero handle with no error gives null.
            if (resultInstance == IntPtr.Zero)
            {
                return null;
            }
            return new Shape(resultInstance);
        }
        public ShapeGroup? AppendShapeGroup(ShapeTypes shapeType, double x, double y, double cx, double cy, EmuUnits unit)
        {
            int error = 0;
            // Same error-then-null order as AppendShape, with the handle wrapped as a ShapeGroup.
            var resultInstance = WordParagraph_AppendShapeGroup(instance, (long)shapeType, x, y, cx, cy, (long)unit, ref error);
            if (error != 0)
            {
                throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
            }
            if (resultInstance == IntPtr.Zero)
            {
                return null;
            }
            return new ShapeGroup(resultInstance);
        }
        public Hyperlink? AppendHyperlink(string value, string address)
        {
            nint hyperlink = IntPtr.Zero;
            // The two strings are converted in nested callbacks so that both native pointers are
            // available at the same time for the single append call.
            Utils.StringToUtf8IntPtr(instance, value, (nint instance, nint valueData) =>
            {
                Utils.StringToUtf8IntPtr(instance, address, (instance, addressData) =>
                {
                    int error = 0;
                    hyperlink = WordParagraph_AppendHyperlink(instance, valueData, addressData, ref error);
                    // An error throws from inside the inner callback, before hyperlink is checked
                    // below.
                    if (error != 0)
                    {
                        throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
                    }
                });
            });
            // Unlike AppendRun, a zero handle throws here instead of returning null, so this
            // method either throws or returns a Hyperlink.
            if (hyperlink == IntPtr.Zero)
            {
                throw new WordException("Failed to append hyperlink.");
            }
            return new Hyperlink(hyperlink);
        }
        /// <summary>
        /// Each indent has a getter that takes a Units value and a two-argument setter overload;
        /// the unit is passed as a long on every call, so the same indent can be read or set in
        /// whichever Units member the caller names.
        /// </summary>
        public double LeftIndent(Units unit) { return WordParagraph_GetLeftIndent(instance, (long)unit); }
        [Objo.Runtime.Abstractions.ObjoAssigns] public void LeftIndent(Units unit, double value) { WordParagraph_SetLeftIndent(instance, (long)unit, value); }
        public double RightIndent(Units unit) { return WordParagraph_GetRightIndent(instance, (long)unit); }
        [Objo.Runtime.Abstractions.ObjoAssigns] public void RightIndent(Units unit, double value) { WordParagraph_SetRightIndent(instance, (long)unit, value); }
        public double FirstLineIndent(Units unit) { return WordParagraph_GetFirstLineIndent(instance, (long)unit); }
        [Objo.Runtime.Abstractions.ObjoAssigns] public void FirstLineIndent(Units unit, double value) { WordParagraph_SetFirstLineIndent(instance, (long)unit, value); }

        public void SetListIndent(ListIndent value, long level)
        {
            int error = 0;
            // A null ListIndent is sent as a zero handle instead of being rejected, though the
            // parameter is not marked nullable.
            var valuePtr = value == null ? IntPtr.Zero : value.instance;
            // level goes to native code unchecked on the managed side; only a non-zero error code
            // makes this method throw.
            WordParagraph_SetListIndent(instance, valuePtr, level, ref error);
            if (error != 0)
            {
                throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
            }
        }
        public Run? AppendShapeRun(ShapeTypes shapeType, double x, double y, double cx, double cy, EmuUnits emuUnit)
        {
            int error = 0;
            var runInstance = WordParagraph_AppendShapeRun(instance, (long)shapeType, x, y, cx, cy, (long)emuUnit, ref error);
            Run? result = null;

            // The handle is checked before the error code: a non-zero handle is wrapped even if
            // error was set, a zero handle with an error throws, and a zero handle with error
            // still zero returns null.
            if (runInstance != IntPtr.Zero)
            {
                result = new Run(runInstance);
            }
            else if (error != 0)
            {
                throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
            }

            return result;
        }
        public Run? AppendShapeGroupRun(ShapeTypes shapeType, double x, double y, double cx, double cy, EmuUnits emuUnit)
        {
            int error = 0;
            // Same order as AppendShapeRun: handle first, then error, then null.
            var runInstance = WordParagraph_AppendShapeGroupRun(instance, (long)shapeType, x, y, cx, cy, (long)emuUnit, ref error);
            Run? result = null;

            if (runInstance != IntPtr.Zero)
            {
                result = new Run(runInstance);
            }
            else if (error != 0)
            {
                throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
            }

            return result;
        }
    }

}
