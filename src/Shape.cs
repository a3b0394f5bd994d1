/*
 * Gives managed code access to the drawing properties of a native shape. Shape keeps no fields of
 * its own: each property and Container passes the handle in the inherited instance field to a
 * matching libWord entry point through P/Invoke. Enum values cross as 64-bit integers and flags as
 * single bytes, where any nonzero byte reads as true. Colours cross as four doubles scaled from
 * bytes to the range 0 to 1. Handle lifetime and disposal come from ShapeBase, and a Shape is only
 * built inside the assembly from a native pointer.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Objo.Runtime.Abstractions;

namespace Valsatia.Word;

[ObjoExport]
public class Shape : ShapeBase
{
    /// <summary>
    /// The native integer is cast to the enum without a range check, so a value the enum does not
    /// define is returned unchanged; VerticalAlignment and Type behave the same way.
    /// </summary>
    public ShapeTextWrap TextWrap
    {
        get => (ShapeTextWrap)WordShape_GetTextWrap(instance);
        set => WordShape_SetTextWrap(instance, (Int64)value);
    }
    public double Rotation
    {
        get => WordShape_GetRotation(instance);
        set => WordShape_SetRotation(instance, value);
    }
    public double LineWidth
    {
        get => WordShape_GetLineWidth(instance);
        set => WordShape_SetLineWidth(instance, value);
    }
    public bool NoLine
    {
        // Any nonzero byte reads as true, not only 1, and true is always written back as 1, so a
        // round trip can change the stored byte from, say, 2 to 1.
        get => WordShape_GetNoLine(instance) != 0;
        set => WordShape_SetNoLine(instance, value ? (byte)1 : (byte) 0);
    }
    public bool NoFill
    {
        get => WordShape_GetNoFill(instance) != 0;
        set => WordShape_SetNoFill(instance, value ? (byte)1 : (byte) 0);
    }
    public ShapeVerticalAlignments VerticalAlignment
    {
        get => (ShapeVerticalAlignments)WordShape_GetVerticalAlignment(instance);
        set => WordShape_SetVerticalAlignment(instance, (Int64)value);
    }
    /// <summary>
    /// Read-only here because no setter is imported for it; the type is supplied when the shape is
    /// created through ShapeGroup.AppendShape.
    /// </summary>
    public ShapeTypes Type
    {
        get => (ShapeTypes)WordShape_GetType(instance);
    }
    /// <summary>
    /// Nonzero byte means true; HandleAdjustment1 reads and writes without consulting this flag.
    /// </summary>
    public bool HasHandleAdjustment1
    {
        get => WordShape_HasHandleAdjustment1(instance) != 0;
    }
    public bool HasHandleAdjustment2
    {
        get => WordShape_HasHandleAdjustment2(instance) != 0;
    }
    public Int64 HandleAdjustment1
    {
        get => WordShape_GetHandleAdjustment1(instance);
        set => WordShape_SetHandleAdjustment1(instance, value);
    }
    public Int64 HandleAdjustment2
    {
        get => WordShape_GetHandleAdjustment2(instance);
        set => WordShape_SetHandleAdjustment2(instance, value);
    }
    /// <summary>
    /// The create flag is forwarded as 1 or 0. A zero pointer from native code yields null, so
    /// callers must handle null. Each non-null result gets a new ShapeContainer object, so two
    /// calls give two distinct wrappers around whatever pointer comes back.
    /// </summary>
    public ShapeContainer? Container(bool create)
    {
        var ptr = WordShape_GetContainer(instance, create ? (byte)1 : (byte) 0);
        return ptr != IntPtr.Zero ? new ShapeContainer(ptr) : null;
    }
    public ObjoColour SolidFillColor
    {
        get {
            // The four channels must be initialised before they can be passed by ref; the native
            // call then overwrites them.
            double r = 0, g = 0, b = 0, a = 0;
            WordShape_GetSolidFillColor(instance, ref r, ref g, ref b, ref a);
            // Each channel in 0..1 is scaled to a byte by truncation, so 0.5 becomes 127 (127.5
            // cut) and 1.0 becomes 255. Alpha is passed to the ObjoColour constructor first, then
            // red, green and blue.
            return new ObjoColour((byte)(a * 255), (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
        }
        // Each byte channel is divided by 255.0, so 255 becomes 1.0 and 128 becomes about 0.502;
        // the argument order to native code is red, green, blue, alpha.
        set => WordShape_SetSolidFillColor(instance, value.Red / 255.0, value.Green / 255.0, value.Blue / 255.0, value.Alpha / 255.0);
    }
    public ObjoColour LineColor
    {
        get {
            double r = 0, g = 0, b = 0, a = 0;
            WordShape_GetLineColor(instance, ref r, ref g, ref b, ref a);
            // Same ref-channel read and truncating byte conversion as SolidFillColor, in the same
            // alpha-first constructor order.
            return new ObjoColour((byte)(a * 255), (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
        }
        set => WordShape_SetLineColor(instance, value.Red / 255.0, value.Green / 255.0, value.Blue / 255.0, value.Alpha / 255.0);
    }
    /// <summary>
    /// Internal so wrappers are created only inside the assembly, for example by ShapeGroup. The
    /// pointer is stored by ShapeBase, which later releases it.
    /// </summary>
    internal Shape(IntPtr instance) : base(instance)
    {
    }
    /// <summary>
    /// Every import below is a cdecl entry point in libWord. Parameter types must match the native
    /// signatures exactly, because the P/Invoke marshaller cannot detect a mismatch.
    /// </summary>
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordShape_GetLineColor(IntPtr instance, ref double r, ref double g, ref double b, ref double a);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordShape_SetLineColor(IntPtr instance, double r, double g, double b, double a);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern byte WordShape_HasHandleAdjustment1(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern byte WordShape_HasHandleAdjustment2(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int64 WordShape_GetHandleAdjustment1(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordShape_SetHandleAdjustment1(IntPtr instance, Int64 value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int64 WordShape_GetHandleAdjustment2(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordShape_SetHandleAdjustment2(IntPtr instance, Int64 value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int64 WordShape_GetTextWrap(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordShape_SetTextWrap(IntPtr instance, Int64 value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern double WordShape_GetRotation(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordShape_SetRotation(IntPtr instance, double value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern double WordShape_GetLineWidth(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordShape_SetLineWidth(IntPtr instance, double value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern byte WordShape_GetNoLine(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordShape_SetNoLine(IntPtr instance, byte value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern byte WordShape_GetNoFill(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int64 WordShape_GetType(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordShape_SetNoFill(IntPtr instance, byte value);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern Int64 WordShape_GetVerticalAlignment(IntPtr instance);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordShape_SetVerticalAlignment(IntPtr instance, Int64 value);

    /// <summary>
    /// create arrives as the byte 1 or 0 produced by Container.
    /// </summary>
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr WordShape_GetContainer(IntPtr instance, byte create);

    /// <summary>
    /// The four doubles are written by the native side, which is why the getters zero them before
    /// the call.
    /// </summary>
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordShape_GetSolidFillColor(IntPtr instance, ref double r, ref double g, ref double b, ref double a);

    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    private static extern void WordShape_SetSolidFillColor(IntPtr instance, double r, double g, double b, double a);


}
