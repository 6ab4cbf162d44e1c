/*
 * Stores four doubles passed to the primary constructor and exposes each through a get-only
 * property; no value is checked or derived.
 */
#nullable enable

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

public struct ResistanceStiffenedPanelShearStress(double tauRd, double tauRdl, double tauRds, double tauRdy)
{
    public double TauRd
    {
        get;
    } = tauRd;

    public double TauRdl
    {
        get;
    } = tauRdl;

    public double TauRds
    {
        get;
    } = tauRds;

    public double TauRdy
    {
        get;
    } = tauRdy;
}
