/*
 * Wraps a native header handle as a Container, adding no members of its own.
 */
using System;

namespace Valsatia.Word
{
    [Objo.Runtime.Abstractions.ObjoExport]
    public class Header : Container
    {
        internal Header(nint instance) : base(instance)
        {
        }
    }

}
