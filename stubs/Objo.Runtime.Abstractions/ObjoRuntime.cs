// Stand-in for the Objo host's runtime abstractions, which can't be had: the two marker attributes and
// the colour type that Valsatia.Word's public surface uses. The host itself is not rebuilt here.
namespace Objo.Runtime.Abstractions;

/// <summary>Marks a type or member that the host exports to its scripts.</summary>
[AttributeUsage(AttributeTargets.All)]
public sealed class ObjoExportAttribute : Attribute
{
}

/// <summary>Marks a method that the host exposes as the assigning form of a property with parameters.</summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class ObjoAssignsAttribute : Attribute
{
}

/// <summary>A colour of the host. Alpha 0 is opaque, 255 fully transparent.</summary>
public readonly struct ObjoColour
{
    public ObjoColour(byte alpha, byte red, byte green, byte blue)
    {
        Alpha = alpha;
        Red = red;
        Green = green;
        Blue = blue;
    }

    public byte Alpha { get; }
    public byte Red { get; }
    public byte Green { get; }
    public byte Blue { get; }
}
