/*
 * Represents the RDNODRES result-component record on top of the shared node-component base, whose
 * reference number is exposed here as Irdva. The constructors accept either float or double data
 * in the lf layout and hand it straight to Initialize. The static helpers turn a NodeComponents
 * value into a short name, or, together with a NodeResultType and a coordinate-system flag, into a
 * readable sentence, with GetNodeResultType building the middle part of that sentence. Compare and
 * GetTheSingleIntIndex let generic card code test equality and look the record up by Irdva.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes;

[Serializable]
[System.Diagnostics.DebuggerDisplay("Irdva = {Irdva}   Lenrec = {Lenrec}")]
public class Rdnodres : RdNodBase, IByValueComparable<Rdnodres>
{
    public Rdnodres()
        : base("RDNODRES")
    {
    }

    public Rdnodres(IEnumerable<float> data)
        : base("RDNODRES")
    {
        // Each float is widened to double so that the base class's lf parser can be reused
        // unchanged.
        Initialize(data.Select(i => (double)i).ToArray());
    }

    public Rdnodres(double[] dataArray)
        : base("RDNODRES")
    {
        Initialize(dataArray);
    }

    /// <summary>
    /// Unique reference number for results. It is transferred from position 1 of the data-record RDECHA or RDLOAD and used by RDRESREF to point to specified RDNODRES records.
    ///
    /// Range IRDVA: > 0 (positive integer).
    /// </summary>
    [InputRef(typeof(Rdnodres))]
    public int Irdva
    {
        get => Iref;
        set => Iref = value;
    }

    /// <summary>
    /// Sealing means the constructors' call to Initialize cannot reach an override in a further
    /// derived class before that class's constructor has run.
    /// </summary>
    public sealed override void Initialize(double[] dataArray)
    {
        base.Initialize(dataArray);
    }

    /// <summary>
    /// Displacement components return the enum name unchanged, while rotational ones are
    /// upper-cased; a value outside the six cases returns a marker string instead of throwing.
    /// </summary>
    public static string GetNodeComponentName(NodeComponents nodeComponent,
        NodeResultType nodeResultType = NodeResultType.Total)
    {
        var sb = string.Empty;
        switch (nodeComponent)
        {
            case NodeComponents.DisplacementX:
                sb += NodeComponents.DisplacementX.ToString();
                break;
            case NodeComponents.DisplacementY:
                sb += NodeComponents.DisplacementY.ToString();
                break;
            case NodeComponents.DisplacementZ:
                sb += NodeComponents.DisplacementZ.ToString();
                break;
            case NodeComponents.RotationX:
                sb += NodeComponents.RotationX.ToString().ToUpperInvariant();
                break;
            case NodeComponents.RotationY:
                sb += NodeComponents.RotationY.ToString().ToUpperInvariant();
                break;
            case NodeComponents.RotationZ:
                sb += NodeComponents.RotationZ.ToString().ToUpperInvariant();
                break;
            default:
                sb += "*** Unknown NodeComponentType ***.";
                break;
        }

        return sb.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// For example, DisplacementX with Total and global gives "Translational total component in
    /// x-direction in global coordinate system.", and RotationZ with Elastic and global false gives
    /// "Rotational elastic around z-axis in local coordinate system.".
    /// </summary>
    public static string GetNodeComponentDescription(NodeComponents nodeComponent,
        NodeResultType nodeResultType = NodeResultType.Total, bool global = true)
    {
        var sb = string.Empty;
        var startMessageWithComponentType = true;
        switch (nodeComponent)
        {
            case NodeComponents.DisplacementX:
                sb += GetNodeResultType("Translational ", nodeResultType) + " in x-direction";
                break;
            case NodeComponents.DisplacementY:
                sb += GetNodeResultType("Translational ", nodeResultType) + " in y-direction";
                break;
            case NodeComponents.DisplacementZ:
                sb += GetNodeResultType("Translational ", nodeResultType) + " in z-direction";
                break;
            case NodeComponents.RotationX:
                sb += GetNodeResultType("Rotational ", nodeResultType) + " around x-axis";
                break;
            case NodeComponents.RotationY:
                sb += GetNodeResultType("Rotational ", nodeResultType) + " around y-axis";
                break;
            case NodeComponents.RotationZ:
                sb += GetNodeResultType("Rotational ", nodeResultType) + " around z-axis";
                break;
            default:
                // An unknown component returns only the marker text, without the coordinate-system
                // suffix.
                startMessageWithComponentType = false;
                sb += "*** Unknown NodeComponentType ***.";
                break;
        }

        if (startMessageWithComponentType)
        {
            sb += " in ";
            if (global)
            {
                sb += "global";
            }
            else
            {
                sb += "local";
            }
            sb += " coordinate system.";
        }

        return sb.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public override bool Compare(Card card)
    {
        // Equality ignores Irdva and compares only the component lists through the base
        // comparison.
        return (card is Rdnodres rdnodres) && CompareToByValue(rdnodres);
    }

    public override int GetTheSingleIntIndex()
    {
        // Irdva serves as the record's single integer key.
        return Irdva;
    }

    public bool CompareToByValue(Rdnodres compareTo)
    {
        return base.CompareToByValue(compareTo);
    }

    /// <summary>
    /// Appends the lower-cased result-type name to the given prefix and adds " component" for each
    /// known type except Elastic; an unknown type gets a marker and no suffix.
    /// </summary>
    private static string GetNodeResultType(string front, NodeResultType nodeResultType = NodeResultType.Total)
    {
        string sb = string.Empty;
        sb += front;
        var startWithResultType = true;
        switch (nodeResultType)
        {
            case NodeResultType.Nodal:
                sb += NodeResultType.Nodal.ToString().ToLowerInvariant();
                break;
            case NodeResultType.Total:
                sb += NodeResultType.Total.ToString().ToLowerInvariant();
                break;
            case NodeResultType.Reference:
                sb += NodeResultType.Reference.ToString().ToLowerInvariant();
                break;
            case NodeResultType.Elastic:
                sb += NodeResultType.Elastic.ToString().ToLowerInvariant();
                break;
            default:
                startWithResultType = false;
                sb += "*** Unknown NodeResultType *** ";
                break;
        }

        if (startWithResultType && nodeResultType != NodeResultType.Elastic)
        {
            sb += " component";
        }

        return sb;
    }
}
