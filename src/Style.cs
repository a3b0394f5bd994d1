/*
 * Wraps a native style pointer and inherits every formatting property from StylePart.
 */
using System;
using System.Runtime;
using System.Runtime.Versioning;
using Objo.Runtime.Abstractions;

namespace Valsatia.Word;

[ObjoExport]
public class Style : StylePart
{
    internal Style(IntPtr instance) : base(instance)
    {
    }
}
