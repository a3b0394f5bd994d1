/*
 * Manages the shapes inside a native group. AppendShape adds a shape and Shape fetches one by
 * index, and both wrap the returned pointer in a new Shape. Native failures come back through an
 * error-code out parameter and become a WordException before the pointer is looked at.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Objo.Runtime.Abstractions;

namespace Valsatia.Word;

[ObjoExport]
public class ShapeGroup : ShapeBase
{
    public Int64 LastShapeIndex
    {
        get => WordShapeGroup_GetLastShapeIndex(instance);
    }
    /// <summary>
    /// Position and size go to native code as given, with the EmuUnits value as a 64-bit integer. A
    /// nonzero error throws, using the message from Utils.Word_GetErrorDescription decoded as
    /// UTF-8, or an empty string if that is null. Without an error, a zero pointer returns null.
    /// </summary>
    public Shape? AppendShape(ShapeTypes shapeType, double x, double y, double cx, double cy, EmuUnits unit)
    {
        int error = 0;
        var ptr = WordShapeGroup_AppendShape(instance, (Int64)shapeType, x, y, cx, cy, (Int64)unit, ref error);
        if (error != 0)
            throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
        return ptr != IntPtr.Zero ? new Shape(ptr) : null;
    }
    /// <summary>
    /// Uses the same error-then-null sequence as AppendShape; the index is passed through as given,
    /// with no bounds check against LastShapeIndex.
    /// </summary>
    public Shape? Shape(Int64 index)
    {
        int error = 0;
        var ptr = WordShapeGroup_GetShape(instance, index, ref error);
        if (error != 0)
            throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
        return ptr != IntPtr.Zero ? new Shape(ptr) : null;
    }
    internal ShapeGroup(IntPtr instance) : base(instance)
    {
    }
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int64 WordShapeGroup_GetLastShapeIndex(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr WordShapeGroup_AppendShape(IntPtr instance, Int64 shapeType, double x, double y, double cx, double cy, Int64 unit, ref int error);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr WordShapeGroup_GetShape(IntPtr instance, Int64 index, ref int error);


}
