/*
 * Wraps one native run handle from the libWord library and exposes the run's character formatting,
 * text, tab segments, field data and embedded drawing or shape. Most members make a single native
 * call. Enum settings cross the boundary as long integers and are cast both ways with no range
 * check, so any number the library returns shows up unchanged in the enum. Colours travel as four
 * doubles in the 0–1 range plus a presence flag, and are scaled to and from bytes here. Calls that
 * report an error code turn a non-zero code into a WordException that carries the library's
 * description text.
 */
using Objo.Runtime.Abstractions;
using System.Runtime.InteropServices;

namespace Valsatia.Word;

[ObjoExport]
public class Run : ParagraphItem
{
    /// <summary>
    /// The entry points share one pattern: the first argument is the run handle, and those that
    /// take a ref int error write a non-zero code on failure, which the wrappers below read after
    /// the call returns.
    /// </summary>
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern nint WordRun_ComplexRunPart(nint instance, long index, ref int error);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_ApplyFieldData(nint instance, nint fieldName, nint data, ref int error);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern nint WordRun_GetTabSegmentText(nint instance, long index, ref int error);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern long WordRun_GetVerticalAlignment(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_SetVerticalAlignment(nint instance, long value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern long WordRun_GetTabSegmentCount(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_SetTabSegmentText(nint instance, long index, nint value, ref int error);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern nint WordRun_GetText(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_SetText(nint instance, nint value, ref int error);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern nint WordRun_GetStyle(nint instance, ref int error);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_SetStyle(nint instance, nint value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern long WordRun_GetUnderline(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_SetUnderline(nint instance, long value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern long WordRun_GetStrikethrough(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_SetStrikethrough(nint instance, long value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern long WordRun_GetSpacing(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_SetSpacing(nint instance, long value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern nint WordRun_GetShape(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern nint WordRun_GetLanguageCode(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_SetLanguageCode(nint instance, nint value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern byte WordRun_IsShape(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern byte WordRun_IsDrawing(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern byte WordRun_IsPageBreak(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern nint WordRun_GetInstrText(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern long WordRun_GetHighlightColor(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_SetHighlightColor(nint instance, long value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern long WordRun_GetFieldSeparator(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern byte WordRun_GetFieldSeparatorLock(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern nint WordRun_GetDrawing(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern nint WordRun_ComplexRunFieldData(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern long WordRun_GetBold(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_SetBold(nint instance, long value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern long WordRun_GetItalic(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_SetItalic(nint instance, long value);

    /// <summary>
    /// The wrapper treats a zero flag byte as "no colour set" and then ignores the channel values
    /// that were written by reference.
    /// </summary>
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_GetTextColor(nint instance, ref double r, ref double g, ref double b, ref double a, ref byte hasTextColor);

    /// <summary>
    /// The last byte acts as a clear flag: the TextColor setter passes 0 together with real
    /// channels, and ClearTextColor passes 1 with all channels zero.
    /// </summary>
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_SetTextColor(nint instance, double r, double g, double b, double a, byte clear);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_SetUnderlineWithColor(nint instance, long value, double r, double g, double b, double a);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_ClearUnderlineColor(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_GetUnderlineColor(nint instance, ref double r, ref double g, ref double b, ref double a, ref byte hasUnderlineColor);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern long WordRun_GetCaps(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void WordRun_SetCaps(nint instance, long value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern long WordRun_ComplexRunPartCount(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    internal static extern long WordRun_ComplexRunFieldType(nint instance);

    /// <summary>
    /// Only code in this assembly creates runs, from a handle the library handed out, such as the
    /// one ComplexRunPart returns; the handle goes straight to the ParagraphItem constructor.
    /// </summary>
    internal Run(nint instance) : base(instance)
    {
    }

    public BooleanAttribute Bold
    {
        get
        {
            // The native number is cast directly to BooleanAttribute, so its numbering must match
            // the library's; Italic, Caps, Underline, Strikethrough, HighlightColor and
            // VerticalAlignment rely on the same direct cast.
            return (BooleanAttribute)WordRun_GetBold(instance);
        }

        set
        {
            WordRun_SetBold(instance, (long)value);
        }
    }

    public BooleanAttribute Italic
    {
        get
        {
            return (BooleanAttribute)WordRun_GetItalic(instance);
        }

        set
        {
            WordRun_SetItalic(instance, (long)value);
        }
    }

    /// <summary>
    /// TextColor and HasTextColor query the same native state, so this getter alone cannot tell an
    /// unset colour apart from an explicitly set ObjoColour(255, 0, 0, 0); use HasTextColor to tell
    /// them apart.
    /// </summary>
    public ObjoColour TextColor
    {
        get
        {
            double r = 0, g = 0, b = 0, a = 0;
            byte hasTextColor = 0;
            WordRun_GetTextColor(instance, ref r, ref g, ref b, ref a, ref hasTextColor);
            // With no colour the result is ObjoColour(255, 0, 0, 0); otherwise each 0–1 channel is
            // multiplied by 255 and truncated, alpha first as in this constructor call, so r = 0.5
            // gives (byte)127.5 = 127.
            return hasTextColor is 0 ? new ObjoColour(255, 0, 0, 0) : new ObjoColour((byte)(a * 255), (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
        }

        set
        {
            // Bytes are scaled down to 0–1 for the library, so Red 128 becomes about 0.502; the
            // trailing 0 means the colour is applied rather than cleared.
            WordRun_SetTextColor(instance, value.Red / 255.0, value.Green / 255.0, value.Blue / 255.0, value.Alpha / 255.0, 0);
        }
    }

    public bool HasTextColor
    {
        get
        {
            // Makes the same native query as TextColor but keeps only the presence flag, so
            // reading HasTextColor and then TextColor costs two native calls.
            double r = 0, g = 0, b = 0, a = 0;
            byte hasTextColor = 0;
            WordRun_GetTextColor(instance, ref r, ref g, ref b, ref a, ref hasTextColor);
            return hasTextColor != 0;
        }
    }

    public void ClearTextColor()
    {
        // Passes the clear flag 1; the zero channels only fill the argument slots.
        WordRun_SetTextColor(instance, 0, 0, 0, 0, 1);
    }

    public void SetUnderlineWithColor(UnderlineStyles value, ObjoColour colorValue)
    {
        // Style and colour go to the library in one native call, and the colour is scaled to 0–1
        // the same way as in the TextColor setter.
        WordRun_SetUnderlineWithColor(instance, (long)value, colorValue.Red / 255.0, colorValue.Green / 255.0, colorValue.Blue / 255.0, colorValue.Alpha / 255.0);
    }

    public void ClearUnderlineColor()
    {
        WordRun_ClearUnderlineColor(instance);
    }

    public ObjoColour UnderlineColor
    {
        get
        {
            double r = 0, g = 0, b = 0, a = 0;
            byte hasUnderlineColor = 0;
            WordRun_GetUnderlineColor(instance, ref r, ref g, ref b, ref a, ref hasUnderlineColor);
            // Follows the TextColor getter: with no underline colour the result is ObjoColour(255,
            // 0, 0, 0), otherwise each channel is scaled by 255 and truncated.
            return hasUnderlineColor is 0 ? new ObjoColour(255, 0, 0, 0) : new ObjoColour((byte)(a * 255), (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
        }
    }

    public bool HasUnderlineColor
    {
        get
        {
            double r = 0, g = 0, b = 0, a = 0;
            byte hasUnderlineColor = 0;
            WordRun_GetUnderlineColor(instance, ref r, ref g, ref b, ref a, ref hasUnderlineColor);
            return hasUnderlineColor != 0;
        }
    }

    public TextCaps Caps
    {
        get
        {
            return (TextCaps)WordRun_GetCaps(instance);
        }

        set
        {
            WordRun_SetCaps(instance, (long)value);
        }
    }

    public string ComplexRunFieldData
    {
        get
        {
            var value = WordRun_ComplexRunFieldData(instance);
            // A zero pointer from the library becomes an empty string, not null.
            return value == nint.Zero ? string.Empty : value.IntPtrToStringUTF8();
        }
    }

    public long ComplexRunPartCount
    {
        get
        {
            // The number of sub-runs that can be fetched one at a time through
            // ComplexRunPart(index).
            return WordRun_ComplexRunPartCount(instance);
        }
    }

    public ComplexRunFieldTypes ComplexRunPartType
    {
        get
        {
            // Backed by the native field-type query, with the result cast to ComplexRunFieldTypes.
            return (ComplexRunFieldTypes)WordRun_ComplexRunFieldType(instance);
        }
    }

    public Drawing? Drawing
    {
        get
        {
            var value = WordRun_GetDrawing(instance);
            // Returns null when the library returns a zero pointer; each read wraps the handle in
            // a new Drawing object, so two reads do not return the same wrapper instance.
            return value == nint.Zero ? null : new Drawing(value);
        }
    }

    public FieldSeparators FieldSeparator
    {
        get
        {
            return (FieldSeparators)WordRun_GetFieldSeparator(instance);
        }
    }

    public bool FieldSeparatorLock
    {
        get
        {
            // Any non-zero byte counts as true, the same as for IsDrawing, IsPageBreak and
            // IsShape.
            return WordRun_GetFieldSeparatorLock(instance) != 0;
        }
    }

    public HighlightColors HighlightColor
    {
        get
        {
            return (HighlightColors)WordRun_GetHighlightColor(instance);
        }

        set
        {
            WordRun_SetHighlightColor(instance, (long)value);
        }
    }

    public string InstrText
    {
        get
        {
            return WordRun_GetInstrText(instance).IntPtrToStringUTF8();
        }
    }

    public bool IsDrawing
    {
        get
        {
            return WordRun_IsDrawing(instance) != 0;
        }
    }

    public bool IsPageBreak
    {
        get
        {
            return WordRun_IsPageBreak(instance) != 0;
        }
    }

    public bool IsShape
    {
        get
        {
            return WordRun_IsShape(instance) != 0;
        }
    }

    public string LanguageCode
    {
        get
        {
            return WordRun_GetLanguageCode(instance).IntPtrToStringUTF8();
        }

        set
        {
            // The helper converts the string and calls back with a handle and the native pointer;
            // the native setter runs inside that callback and uses the handle the helper passes
            // in.
            this.instance.StringToUtf8IntPtr(value, (instance, nativeValue) =>
            {
                WordRun_SetLanguageCode(instance, nativeValue);

            });
        }
    }

    public Shape? Shape
    {
        get
        {
            var value = WordRun_GetShape(instance);
            // Like Drawing, a zero pointer gives null and any other pointer gives a new Shape
            // wrapper on every read.
            return value == nint.Zero ? null : new Shape(value);
        }
    }

    public long Spacing
    {
        get
        {
            // The spacing is passed through as a raw long, and no unit is given at this level.
            return WordRun_GetSpacing(instance);
        }

        set
        {
            WordRun_SetSpacing(instance, value);
        }
    }

    public StrikeThroughs Strikethrough
    {
        get
        {
            return (StrikeThroughs)WordRun_GetStrikethrough(instance);
        }

        set
        {
            WordRun_SetStrikethrough(instance, (long)value);
        }
    }

    public CharacterStyle? Style
    {
        get
        {
            int error = 0;
            // A non-zero error code takes precedence over the returned pointer, so only a call
            // that succeeded reaches the null-or-wrap step.
            var value = WordRun_GetStyle(instance, ref error);
            if (error is not 0)
            {
                // Marshal.PtrToStringUTF8 returns null for a zero pointer, so a code without a
                // description still throws, with an empty message; every member here that throws
                // uses this same block.
                throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
            }

            return value == nint.Zero ? null : new CharacterStyle(value);
        }

        set
        {
            // Assigning null sends a zero handle; otherwise the style's own handle is passed.
            WordRun_SetStyle(instance, value == null ? nint.Zero : value.instance);
        }
    }

    public long TabSegmentCount
    {
        get
        {
            // The segment count reported by the library, for use with the TabSegmentText
            // overloads.
            return WordRun_GetTabSegmentCount(instance);
        }
    }

    public string Text
    {
        get
        {
            return WordRun_GetText(instance).IntPtrToStringUTF8();
        }

        set
        {
            int error = 0;
            // Null and empty strings skip conversion and are both sent as a zero pointer, so the
            // library receives them in the same way.
            if (string.IsNullOrEmpty(value))
            {
                WordRun_SetText(instance, 0, ref error);
            }
            else
            {
                // The lambda captures error, so the code written by the native call inside the
                // callback can still be read after the helper returns.
                this.instance.StringToUtf8IntPtr(value, (instance, nativeValue) =>
                {
                    WordRun_SetText(instance, nativeValue, ref error);

                });
            }

            // The check runs once after either branch, so the zero-pointer path and the converted
            // path report failures in the same way.
            if (error is not 0)
            {
                throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
            }
        }
    }

    public UnderlineStyles Underline
    {
        get
        {
            return (UnderlineStyles)WordRun_GetUnderline(instance);
        }

        set
        {
            WordRun_SetUnderline(instance, (long)value);
        }
    }

    public VerticalAlignments VerticalAlignment
    {
        get
        {
            return (VerticalAlignments)WordRun_GetVerticalAlignment(instance);
        }

        set
        {
            WordRun_SetVerticalAlignment(instance, (long)value);
        }
    }

    public void ApplyFieldData(string fieldName, string data)
    {
        int error = 0;

        // The conversions are nested so that the native call, made in the innermost callback, has
        // both converted strings at hand at once; error is captured from the outer scope and
        // checked only after both callbacks return.
        instance.StringToUtf8IntPtr(fieldName, (instance, nativeFieldName) =>
        {
            instance.StringToUtf8IntPtr(data, (instance, nativeData) =>
            {
                WordRun_ApplyFieldData(instance, nativeFieldName, nativeData, ref error);

            });

        });

        if (error is not 0)
        {
            throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
        }
    }

    public Run? ComplexRunPart(long index)
    {
        int error = 0;
        // The index is passed through unchecked, and any failure comes back only through error.
        var value = WordRun_ComplexRunPart(instance, index, ref error);
        if (error is not 0)
        {
            throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
        }

        // A call that succeeds but returns a zero pointer gives null; otherwise the part is
        // wrapped as a new Run over that handle.
        return value == nint.Zero ? null : new Run(value);
    }

    /// <summary>
    /// The setting half of an index-keyed pair with the TabSegmentText(long) getter below; it
    /// converts the text, calls the library, then throws WordException on a non-zero code.
    /// </summary>
    [ObjoAssigns]
    public void TabSegmentText(long index, string value)
    {
        int error = 0;

        this.instance.StringToUtf8IntPtr(value, (instance, nativeValue) =>
        {
            WordRun_SetTabSegmentText(instance, index, nativeValue, ref error);

        });

        if (error is not 0)
        {
            throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
        }
    }

    public string TabSegmentText(long index)
    {
        int error = 0;
        // The error code written by the native call is handed to the conversion helper together
        // with the pointer, instead of being tested in this method.
        return WordRun_GetTabSegmentText(instance, index, ref error).IntPtrToStringUTF8(error);
    }
}
