/*
 * Wraps a native footer handle as a Container, adding no members of its own.
 */
using System;

namespace Valsatia.Word
{
    [Objo.Runtime.Abstractions.ObjoExport]
    public class Footer : Container
    {
        internal Footer(nint instance) : base(instance)
        {
        }
    }
}
