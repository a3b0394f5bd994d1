/*
 * Wraps the native container pointer returned by Shape.Container, adding nothing to Container.
 */
using System;
using System.Runtime;
using System.Runtime.Versioning;
using Objo.Runtime.Abstractions;

namespace Valsatia.Word;

[ObjoExport]
public class ShapeContainer : Container
{
    internal ShapeContainer(IntPtr instance) : base(instance)
    {
    }
}
