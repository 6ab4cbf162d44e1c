/*
 * Stores Fk and Fr values for the plate side and the stiffener side, taken from the primary
 * constructor and exposed through get-only properties without any check.
 */
#nullable enable

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

public struct StiffenerBucklingStrengthResults(double fkPlateSide, double fkStiffenerSide, double frPlateSide, double frStiffenerSide)
{
    public double FkPlateSide
    {
        get;
    } = fkPlateSide;

    public double FkStiffenerSide
    {
        get;
    } = fkStiffenerSide;

    public double FrPlateSide
    {
        get;
    } = frPlateSide;

    public double FrStiffenerSide
    {
        get;
    } = frStiffenerSide;
}
