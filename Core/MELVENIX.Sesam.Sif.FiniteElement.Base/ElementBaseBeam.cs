using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement.Base;

/// <summary>
/// Beam Elements, the Beam Element contains global nodes and possibly also local end nodes (Bnacclo).
/// </summary>
public class ElementBaseBeam : ElementBase
{
    private readonly Gbeamg _gbeamg;
    /// <summary>
    /// Lazy&lt;T&gt; with no factory creates each map through its parameterless constructor on
    /// first access to Value.
    /// </summary>
    public Lazy<MultiMapInt<Bnacclo>> BnaccloListNode1 = new();
    public Lazy<MultiMapInt<Bnacclo>> BnaccloListNode2 = new();

    public ElementBaseBeam(Gelmnt1 gelmnt1, Misosel misosel, Gbeamg gbeamg, List<Gcoord> gcoord) : base(gelmnt1, misosel, gcoord)
    {
        _gbeamg = gbeamg;
    }

    public List<Bnacclo> BnaccloNode1 { get; set; }
    public List<Bnacclo> BnaccloNode2 { get; set; }
    public bool Node1HasBnacclo { get; set; }
    public bool Node2HasBnacclo { get; set; }

    /// <summary>
    /// True when either end carries local end node data.
    /// </summary>
    public bool BeamHasBnacclo => Node1HasBnacclo || Node2HasBnacclo;

    /// <summary>
    /// Area of the cross section.
    /// </summary>
    public double CrossSectionArea => _gbeamg.Area;

    /// <summary>
    /// These properties hide the protected base methods of the same name. They read the first and
    /// second entries of the coordinate list.
    /// </summary>
    public new Gcoord Node1 => base.Node1();
    public new Gcoord Node2 => base.Node2();
}
