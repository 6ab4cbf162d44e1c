/*
 * Holds an element record, its isotropic material and its node list by reference, exposing element
 * number, density and the first two nodes; Node1 and Node2 need at least one and two list entries.
 */
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement.Base;

/// <summary>
/// A general (abstract) element
/// </summary>
public class ElementBase
{
    private readonly Gelmnt1 _gelmnt1;
    private readonly Misosel _misosel;
    private readonly List<Gcoord> _gcoord;

    public ElementBase(Gelmnt1 gelmnt1, Misosel misosel, List<Gcoord> gcoord)
    {
        _gelmnt1 = gelmnt1;
        _misosel = misosel;
        _gcoord = gcoord;
    }

    public int ElementNumber => _gelmnt1.Elno;

    public double Density => _misosel.Rho;

    protected Gcoord Node1()
    {
        return _gcoord[0];
    }

    protected Gcoord Node2()
    {
        return _gcoord[1];
    }
}
