/*
 * Lists three element types, numbered 0 to 2 by declaration order.
 */
using System;

namespace gh.CalcResults
{
    public enum VariableDataType
    {
        Float32,
        Float64,
        Int32
    };
}
