/*
 * Exposes the character formatting of a native style part and owns its handle: the finalizer and
 * Dispose both call Release, which unrefs the native object once and zeroes the pointer. Enums,
 * including BooleanAttribute for Bold and Italic, cross as 64-bit integers, and colours cross as
 * four doubles scaled to 0..1. Text colour and underline colour also come with a native presence
 * byte. Each therefore has a Has property, a clear method and a getter that falls back to a fixed
 * default when the byte is zero. The underline colour can only be set together with an underline
 * style.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Objo.Runtime.Abstractions;

namespace Valsatia.Word;

[ObjoExport]
public class StylePart : IDisposable
{
    /// <summary>
    /// Native pointer owned by this object; it becomes IntPtr.Zero after Release.
    /// </summary>
    internal IntPtr instance;
    /// <summary>
    /// Sent and returned as a raw 64-bit integer, with no unit conversion or range check in managed
    /// code, unlike the unit-aware sizes of ShapeBase.
    /// </summary>
    public Int64 Spacing
    {
        get => WordStylePart_GetSpacing(instance);
        set => WordStylePart_SetSpacing(instance, value);
    }
    public TextCaps Caps
    {
        get => (TextCaps)WordStylePart_GetCaps(instance);
        set => WordStylePart_SetCaps(instance, (Int64)value);
    }
    public VerticalAlignments VerticalAlignment
    {
        get => (VerticalAlignments)WordStylePart_GetVerticalAlignment(instance);
        set => WordStylePart_SetVerticalAlignment(instance, (Int64)value);
    }
    public UnderlineStyles Underline
    {
        get => (UnderlineStyles)WordStylePart_GetUnderline(instance);
        set => WordStylePart_SetUnderline(instance, (Int64)value);
    }
    public StrikeThroughs Strikethrough
    {
        get => (StrikeThroughs)WordStylePart_GetStrikethrough(instance);
        set => WordStylePart_SetStrikethrough(instance, (Int64)value);
    }
    /// <summary>
    /// The getter decodes the native UTF-8 pointer through Utils and may return null. The setter
    /// hands the string to Utils.StringToUtf8IntPtr with a callback. The callback's instance
    /// parameter shadows the field and receives the handle and converted pointer that the helper
    /// passes in.
    /// </summary>
    public string? FontName
    {
        get => Utils.IntPtrToStringUTF8(WordStylePart_GetFontName(instance));
        set => Utils.StringToUtf8IntPtr(instance, value, (instance, nativeValue) => WordStylePart_SetFontName(instance, nativeValue));
    }
    /// <summary>
    /// Passed through unchanged as a 64-bit integer; managed code applies no scaling.
    /// </summary>
    public Int64 FontSize
    {
        get => WordStylePart_GetFontSize(instance);
        set => WordStylePart_SetFontSize(instance, value);
    }
    public HighlightColors HighlightColor
    {
        get => (HighlightColors)WordStylePart_GetHighlightColor(instance);
        set => WordStylePart_SetHighlightColor(instance, (Int64)value);
    }
    public ObjoColour TextColor
    {
        get {
            // Fallback returned when no text colour is set: by the constructor's alpha-first order
            // this is alpha 255 with zero red, green and blue. An explicit colour with those
            // values reads the same, so HasTextColor is needed to tell the two cases apart.
            ObjoColour result = new ObjoColour(255, 0, 0, 0);
            double r = 0, g = 0, b = 0, a = 0;
            byte hasTextColor = 0;
            // One native call returns both the channels and the presence byte. The channels are
            // converted only when that byte is nonzero.
            WordStylePart_GetTextColor(this.instance, ref r, ref g, ref b, ref a, ref hasTextColor);
            if (hasTextColor != 0)
                result = new ObjoColour((byte)(a * 255), (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
            return result;
        }
        // Channels are sent as byte divided by 255.0. This setter cannot express "no colour";
        // removal goes through ClearTextColor.
        set => WordStylePart_SetTextColor(instance, value.Red / 255.0, value.Green / 255.0, value.Blue / 255.0, value.Alpha / 255.0);
    }
    public void ClearTextColor()
    {
        WordStylePart_ClearTextColor(instance);
    }
    public bool HasTextColor
    {
        get {
            // Calls the same native getter as TextColor but ignores the channels and keeps only
            // the presence byte.
            double r = 0, g = 0, b = 0, a = 0;
            byte hasTextColor = 0;
            WordStylePart_GetTextColor(this.instance, ref r, ref g, ref b, ref a, ref hasTextColor);
            return hasTextColor != 0;
        }
    }
    public BooleanAttribute Bold
    {
        // Kept as BooleanAttribute rather than bool and cast without a range check both ways, so
        // any integer state the native side reports is preserved.
        get => (BooleanAttribute)WordStylePart_GetBold(instance);
        set => WordStylePart_SetBold(instance, (Int64)value);
    }
    public BooleanAttribute Italic
    {
        get => (BooleanAttribute)WordStylePart_GetItalic(instance);
        set => WordStylePart_SetItalic(instance, (Int64)value);
    }
    /// <summary>
    /// Read-only: the colour can only be written through SetUnderlineWithColor. When the presence
    /// byte is zero it falls back to the same default as TextColor.
    /// </summary>
    public ObjoColour UnderlineColor
    {
        get {
            ObjoColour result = new ObjoColour(255, 0, 0, 0);
            double r = 0, g = 0, b = 0, a = 0;
            byte hasUnderLineColor = 0;
            WordStylePart_GetUnderlineColor(this.instance, ref r, ref g, ref b, ref a, ref hasUnderLineColor);
            if (hasUnderLineColor != 0)
                result = new ObjoColour((byte)(a * 255), (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
            return result;
        }
    }
    public bool HasUnderlineColor
    {
        get {
            double r = 0, g = 0, b = 0, a = 0;
            byte hasUnderLineColor = 0;
            WordStylePart_GetUnderlineColor(this.instance, ref r, ref g, ref b, ref a, ref hasUnderLineColor);
            return hasUnderLineColor != 0;
        }
    }
    /// <summary>
    /// A single native call carries the underline style as a 64-bit integer and the colour as
    /// channels scaled to 0..1; for example, a byte of 255 becomes 1.0 and 0 stays 0.0.
    /// </summary>
    public void SetUnderlineWithColor(UnderlineStyles underlineStyle, ObjoColour colorValue)
    {
        WordStylePart_SetUnderlineWithColor(instance, (Int64)underlineStyle, colorValue.Red / 255.0, colorValue.Green / 255.0, colorValue.Blue / 255.0, colorValue.Alpha / 255.0);
    }
    public void ClearUnderlineColor()
    {
        WordStylePart_ClearUnderlineColor(instance);
    }
    internal StylePart(IntPtr instance)
    {
        this.instance = instance;
    }

    /// <summary>
    /// Runs for objects that were never disposed, releasing the native reference on the finalizer
    /// thread.
    /// </summary>
    ~StylePart()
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
        // Zeroing the pointer after the unref makes later calls skip it, so Dispose followed by
        // finalization unrefs only once.
        if (instance != IntPtr.Zero)
        {
            Utils.Word_UnRefObject(instance);
            instance = IntPtr.Zero;
        }
    }
    /// <summary>
    /// Every import below is a cdecl entry point in libWord, and each signature must match the
    /// native side exactly because the marshaller cannot detect a mismatch.
    /// </summary>
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordStylePart_SetUnderlineWithColor(IntPtr instance, Int64 underlineStyle, double r, double g, double b, double a);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordStylePart_ClearUnderlineColor(IntPtr instance);

    /// <summary>
    /// Writes four channels in 0..1 plus a presence byte; the wrappers use the channels only when
    /// that byte is nonzero.
    /// </summary>
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordStylePart_GetUnderlineColor(IntPtr instance, ref double r, ref double g, ref double b, ref double a, ref byte hasUnderLineColor);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int64 WordStylePart_GetSpacing(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordStylePart_SetSpacing(IntPtr instance, Int64 value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int64 WordStylePart_GetCaps(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordStylePart_SetCaps(IntPtr instance, Int64 value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int64 WordStylePart_GetVerticalAlignment(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordStylePart_SetVerticalAlignment(IntPtr instance, Int64 value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int64 WordStylePart_GetUnderline(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordStylePart_SetUnderline(IntPtr instance, Int64 value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int64 WordStylePart_GetStrikethrough(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordStylePart_SetStrikethrough(IntPtr instance, Int64 value);

    /// <summary>
    /// Returns a pointer to UTF-8 text, which the FontName getter decodes through
    /// Utils.IntPtrToStringUTF8.
    /// </summary>
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr WordStylePart_GetFontName(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordStylePart_SetFontName(IntPtr instance, IntPtr value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int64 WordStylePart_GetFontSize(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordStylePart_SetFontSize(IntPtr instance, Int64 value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int64 WordStylePart_GetHighlightColor(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordStylePart_SetHighlightColor(IntPtr instance, Int64 value);

    /// <summary>
    /// Same output layout as GetUnderlineColor: four doubles followed by a presence byte, all
    /// passed by ref.
    /// </summary>
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordStylePart_GetTextColor(IntPtr instance, ref double r, ref double g, ref double b, ref double a, ref byte hasTextColor);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordStylePart_SetTextColor(IntPtr instance, double r, double g, double b, double a);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordStylePart_ClearTextColor(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int64 WordStylePart_GetBold(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordStylePart_SetBold(IntPtr instance, Int64 value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int64 WordStylePart_GetItalic(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordStylePart_SetItalic(IntPtr instance, Int64 value);


}
