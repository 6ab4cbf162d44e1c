/*
 * Delegate shapes for native callbacks taking integers and returning pointers.
 */
using System;

namespace MELVENIX.Sesam.SifApi.IO
{
    delegate IntPtr CFuncDelegate(int n);

    delegate IntPtr CFuncDelegate2(int n, int i);
}
