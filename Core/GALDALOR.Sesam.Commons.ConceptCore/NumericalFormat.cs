/*
 * Number display modes: automatic, scientific, decimal or powers of ten.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public enum NumericalFormat
{
    Automatic,
    Scientific,
    Decimal,
    PowersOfTen
}
