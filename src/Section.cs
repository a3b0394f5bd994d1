/*
 * Owns one reference to a native section handle and exposes the section's orientation, its four
 * page margins and its page size through libWord calls. The reference is released at most once, by
 * Dispose or otherwise by the finalizer, and the handle field is zero afterwards. Margins are read
 * and written per side through overload pairs that take the unit on every call, so no unit is
 * stored here.
 */
using Objo.Runtime.Abstractions;
using System.Runtime.InteropServices;

namespace Valsatia.Word;

[ObjoExport]
public sealed class Section : IDisposable
{
    /// <summary>
    /// The native handle; it becomes zero after Release, and every member passes it to the library
    /// unchanged.
    /// </summary>
    internal nint instance;

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordSection_SetPageSize(nint instance, double width, double height, long unit, long printerPaperCode);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordSection_SetPageSize2(nint instance, long printerPaperCode);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern byte WordSection_GetPageIsLandscape(nint instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern double WordSection_GetPageMarginTop(nint instance, long unit);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern double WordSection_GetPageMarginRight(nint instance, long unit);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern double WordSection_GetPageMarginBottom(nint instance, long unit);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern double WordSection_GetPageMarginLeft(nint instance, long unit);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordSection_SetPageMarginTop(nint instance, long unit, double value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordSection_SetPageMarginRight(nint instance, long unit, double value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordSection_SetPageMarginBottom(nint instance, long unit, double value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordSection_SetPageMarginLeft(nint instance, long unit, double value);

    internal Section(nint instance)
    {
        this.instance = instance;
    }

    /// <summary>
    /// Runs only if Dispose was never called, because Dispose suppresses finalization.
    /// </summary>
    ~Section()
    {
        Release();
    }

    public void Dispose()
    {
        Release();
        // Stops the finalizer from calling Release a second time once the reference has already
        // been given up.
        GC.SuppressFinalize(this);
    }

    private void Release()
    {
        // The zero check together with the reset below lets Release run repeatedly, so a second
        // Dispose does not unref the handle again.
        if (instance != nint.Zero)
        {
            Utils.Word_UnRefObject(instance);
            instance = nint.Zero;
        }
    }

    public bool PageIsLandscape
    {
        get
        {
            return WordSection_GetPageIsLandscape(instance) != 0;
        }
    }

    /// <summary>
    /// The getter and setter for each side share one name and differ only by the value parameter;
    /// the unit is sent as its enum's long value.
    /// </summary>
    public double PageMarginTop(Units unit)
    {
        return WordSection_GetPageMarginTop(instance, (long)unit);
    }

    public void PageMarginTop(Units unit, double value)
    {
        WordSection_SetPageMarginTop(instance, (long)unit, value);
    }

    public double PageMarginRight(Units unit)
    {
        return WordSection_GetPageMarginRight(instance, (long)unit);
    }

    public void PageMarginRight(Units unit, double value)
    {
        WordSection_SetPageMarginRight(instance, (long)unit, value);
    }

    public double PageMarginBottom(Units unit)
    {
        return WordSection_GetPageMarginBottom(instance, (long)unit);
    }

    public void PageMarginBottom(Units unit, double value)
    {
        WordSection_SetPageMarginBottom(instance, (long)unit, value);
    }

    public double PageMarginLeft(Units unit)
    {
        return WordSection_GetPageMarginLeft(instance, (long)unit);
    }

    public void PageMarginLeft(Units unit, double value)
    {
        WordSection_SetPageMarginLeft(instance, (long)unit, value);
    }

    /// <summary>
    /// Sends explicit dimensions in the given unit together with a paper code in one native call.
    /// </summary>
    public void SetPageSize(double width, double height, Units unit, PrinterPaperCodes printerPaperCode)
    {
        WordSection_SetPageSize(instance, width, height, (long)unit, (long)printerPaperCode);
    }

    public void SetPageSize(PrinterPaperCodes printerPaperCode)
    {
        // The paper-code-only form, which goes to a separate native entry point that takes no size
        // or unit.
        WordSection_SetPageSize2(instance, (long)printerPaperCode);
    }
}
