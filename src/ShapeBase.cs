/*
 * Holds the native handle shared by Shape and ShapeGroup and manages its lifetime. The finalizer
 * and Dispose both go through Release, which drops the native reference once and zeroes the
 * handle. Position and size are read and written per call in a caller-chosen unit, passed to
 * native code as a 64-bit integer.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Objo.Runtime.Abstractions;

namespace Valsatia.Word;

[ObjoExport]
public abstract class ShapeBase : IDisposable
{
    /// <summary>
    /// Native pointer owned by this wrapper. Subclasses pass it to their own imports, and it is
    /// IntPtr.Zero once released.
    /// </summary>
    internal IntPtr instance;

    internal ShapeBase(IntPtr instance)
    {
        this.instance = instance;
    }

    ~ShapeBase()
    {
        Release();
    }

    public void Dispose()
    {
        Release();
        // Stops the finalizer from running for an object that has already released its handle.
        GC.SuppressFinalize(this);
    }

    private void Release()
    {
        // The zero check means only the first of Dispose, a second Dispose or finalization unrefs
        // the native object; later calls do nothing.
        if (instance != IntPtr.Zero)
        {
            Utils.Word_UnRefObject(instance);
            instance = IntPtr.Zero;
        }
    }
    /// <summary>
    /// Methods rather than properties because each accessor needs a unit; the getter takes only the
    /// unit and the setter overload adds the value. The Units value is cast to Int64 without
    /// checking.
    /// </summary>
    public double X(Units unit)
    {
        return WordShapeBase_GetX(instance, (Int64)unit);
    }
    public void X(Units unit, double value)
    {
        WordShapeBase_SetX(instance, (Int64)unit, value);
    }
    public double Y(Units unit)
    {
        return WordShapeBase_GetY(instance, (Int64)unit);
    }
    public void Y(Units unit, double value)
    {
        WordShapeBase_SetY(instance, (Int64)unit, value);
    }
    public double Width(Units unit)
    {
        return WordShapeBase_GetWidth(instance, (Int64)unit);
    }
    public void Width(Units unit, double value)
    {
        WordShapeBase_SetWidth(instance, (Int64)unit, value);
    }
    public double Height(Units unit)
    {
        return WordShapeBase_GetHeight(instance, (Int64)unit);
    }
    public void Height(Units unit, double value)
    {
        WordShapeBase_SetHeight(instance, (Int64)unit, value);
    }
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern double WordShapeBase_GetX(IntPtr instance, Int64 unit);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern double WordShapeBase_GetWidth(IntPtr instance, Int64 unit);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordShapeBase_SetX(IntPtr instance, Int64 unit, double value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordShapeBase_SetWidth(IntPtr instance, Int64 unit, double value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern double WordShapeBase_GetY(IntPtr instance, Int64 unit);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern double WordShapeBase_GetHeight(IntPtr instance, Int64 unit);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordShapeBase_SetY(IntPtr instance, Int64 unit, double value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordShapeBase_SetHeight(IntPtr instance, Int64 unit, double value);


}
