/*
 * Defines the JSON model for fatigue hot spots: each hot spot combines a check point, a patch of
 * nodes and elements, weld normal and direction vectors and a definition with S-N curves, alpha
 * and angular tolerance. Each type with equality compares its fields one by one and passes nested
 * objects to that type's static AreEqual, which returns false when its first argument is null,
 * even if both are null. Alpha values and angles are compared with an absolute tolerance of 1e-15,
 * and several types hash only a subset of the fields they compare.
 */
using MELVENIX.Sesam.Sif.Json;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using System.ComponentModel.DataAnnotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace MELVENIX.Sesam.Sif.Json;



/// <summary>
/// Wraps a list of Pvfatdam entries under one property, with no equality or validation attributes.
/// </summary>
public class PvfatdamModel
{
    public List<MELVENIX.Sesam.SifApi.DataTypes.Pvfatdam> ListOfPvfatdam { get; set; }
}

/// <summary>
/// Groups the fatigue limit state inputs, a hot spot model and a screening model; neither is marked
/// Required, so either may be left null.
/// </summary>
public class SifFLSModelJson : ISifFLSModelJson
{
    public SifHotSpotModelJson HotSpotModel { get; set; }
    public SifScreeningModelJson ScreeningModel { get; set; }



}

/// <summary>
/// Header for a model, with init-only properties that can only be set during object initialization.
/// </summary>
public class SifHeaderJson : ISifHeaderJson, IEquatable<SifHeaderJson>
{

    [Required]
    public string TimeStamp { get; init; }
    [Required]
    public string Program { get; init; }
    [Required]
    public string Workspace { get; init; }

    public bool Equals(SifHeaderJson other)
    {
        // Strings compare with ==, which is ordinal and case-sensitive, and two null strings
        // match.
        return other != null
            && this.TimeStamp == other.TimeStamp
            && this.Program == other.Program
            && this.Workspace == other.Workspace;
    }

    public override bool Equals(object obj) => this.Equals(obj as SifHeaderJson);

    public override int GetHashCode()
    {
        return HashCode.Combine(TimeStamp, Program, Workspace);
    }

    public static bool AreEqual(SifHeaderJson thisOne, SifHeaderJson other)
    {
        // Returns false for a null first argument, even when both are null.
        return thisOne != null && thisOne.Equals(other);
    }
}

public class SifHotSpotJson : ISifHotSpotJson, IEquatable<SifHotSpotJson>
{
    [Required]
    public string Name { get; init; }
    [Required]
    public HotSpotJson HotSpot { get; init; }
    [Required]
    public HotSpotPatchJson HotSpotPatch { get; init; }
    [Required]
    public WeldNormalLineJson WeldNormalLine { get; init; }
    [Required]
    public WeldNormalLineJson WeldDirection { get; init; }
    [Required]
    public HotSpotDefinitionJson HotSpotDefinition { get; init; }

    public bool Equals(SifHotSpotJson other)
    {

        // Stops at the first unequal part; each nested AreEqual call gives false if this hot
        // spot's part is null.
        return other != null 
            && this.Name == other.Name
            && HotSpotJson.AreEqual(this.HotSpot, other.HotSpot)
            && HotSpotPatchJson.AreEqual(this.HotSpotPatch, other.HotSpotPatch)
            && WeldNormalLineJson.AreEqual(this.WeldNormalLine, other.WeldNormalLine)
            && WeldNormalLineJson.AreEqual(this.WeldDirection, other.WeldDirection)
            && HotSpotDefinitionJson.AreEqual(this.HotSpotDefinition, other.HotSpotDefinition);
    }

    public override bool Equals(object obj) => this.Equals(obj as SifHotSpotJson);

    public override int GetHashCode()
    {
        // Only include fields that participate in equality
        return HashCode.Combine(Name, this.HotSpot?.CheckPointId, this.HotSpotPatch?.PatchType);
    }

    public static bool AreEqual(SifHotSpotJson thisOne, SifHotSpotJson other)
    {
        return thisOne!=null?thisOne.Equals(other):false;
    }
}

/// <summary>
/// SnCurve holds a list of angle-bounded curves while SingleSnCurve holds one curve by institution
/// and name; equality requires both to match.
/// </summary>
public class HotSpotDefinitionJson : ISifHotSpotDefinitionJson, IEquatable<HotSpotDefinitionJson>
{
    [Required]
     // Side of Patch FEModel: used for S-N curve thickness calculation
    public SesamFatigueCheckPointSide FatigueCheckPointSide { get; init; }
    [Required]
    public SesamFatigueHotSpotType HotSpotType { get; init; }
    [Required]
    public SesamFatigueHotSpotEffectiveStressMethodS4341 HotSpotMethod { get; init; }
    [Required]
    public AngularToleranceJson AngularTolerance { get; init; }
    [Required]
    public AlphaJson Alpha { get; init; }
    [Required]
    public List<SnCurveJson> SnCurve { get; init; }
    [Required]
    public SnCurveJsonBase SingleSnCurve { get; init; }


    public bool Equals(HotSpotDefinitionJson other)
    {
        // SnCurve lists are compared element by element in order, so the same curves in a
        // different order are unequal.
        return other != null
            && this.FatigueCheckPointSide == other.FatigueCheckPointSide
            && this.HotSpotType == other.HotSpotType
            && this.HotSpotMethod == other.HotSpotMethod
            && AngularToleranceJson.AreEqual(this.AngularTolerance, other.AngularTolerance)
            && AlphaJson.AreEqual(this.Alpha, other.Alpha)
            && SnCurveJson.AreEqual(this.SnCurve, other.SnCurve)
            && SnCurveJsonBase.AreEqual(this.SingleSnCurve, other.SingleSnCurve);
    }



    public override bool Equals(object obj) => this.Equals(obj as HotSpotDefinitionJson);

    public override int GetHashCode()
    {
        // Only include fields that participate in equality
        return HashCode.Combine(FatigueCheckPointSide, HotSpotType,HotSpotMethod);
    }


    public static bool AreEqual(HotSpotDefinitionJson thisOne, HotSpotDefinitionJson other)
    {
        return thisOne!=null?thisOne.Equals(other):false;
    }
}

 
 
public class AlphaJson: IEquatable<AlphaJson>
{
    [Required]
    public  SesamFatigueHotSpotRpc203AlphaMethod Method { get; init; }
    [Required]
    public  double Value { get; init; }

    public bool Equals(AlphaJson other)
    {
        // Value matches when the absolute difference is below 1e-15: values differing by 1e-16 are
        // equal, values differing by 1e-14 are not.
        return other != null
            && this.Method == other.Method
            && Math.Abs(this.Value - other.Value) < 1e-15;
    }

    public override bool Equals(object obj) => this.Equals(obj as AlphaJson);

    public override int GetHashCode()
    {
        // Only include fields that participate in equality
        return HashCode.Combine(Method, Value);
    }
    public static bool AreEqual(AlphaJson thisOne, AlphaJson other)
    {
        return thisOne!=null?thisOne.Equals(other):false;
    }

}

/// <summary>
/// An S-N curve identified by institution and name and bounded by a start and an end angle, each
/// carried as an AngularToleranceJson with its own unit.
/// </summary>
public class SnCurveJson : IEquatable<SnCurveJson>
{
    [Required]
    public string Institution { get; init; }
    [Required]
    public string Name { get; init; }
    [Required]
    public AngularToleranceJson Start { get; init; } // AngularToleranceJson is used for StartAngle and EndAngle

    [Required]
    public AngularToleranceJson End { get; init; } // AngularToleranceJson is used for StartAngle and EndAngle

    public bool Equals(SnCurveJson other)
    {
        return other != null
            && this.Institution == other.Institution
            && this.Name == other.Name
            && AngularToleranceJson.AreEqual(this.Start, other.Start)
            && AngularToleranceJson.AreEqual(this.End, other.End);
    }

    public override bool Equals(object obj) => this.Equals(obj as SnCurveJson);

    public override int GetHashCode()
    {
        // Only include fields that participate in equality
        return HashCode.Combine(Institution, Name);
    }

    public static bool AreEqual(SnCurveJson thisOne, SnCurveJson other)
    {
        return thisOne!=null?thisOne.Equals(other):false;
    }

    /// <summary>
    /// Checks counts first, then pairs items by index: for [A, B] against [A, C] the counts match,
    /// index 1 differs, Any finds it and the method returns false.
    /// </summary>
    public static bool AreEqual(List<SnCurveJson> thisOne, List<SnCurveJson> other)
    {
        if(thisOne.Count != other.Count)
        {
            return false;
        }
        return !thisOne.Where((t, i) => !t.Equals(other[i])).Any();
    }
}

/// <summary>
/// Curve identity without angular bounds, used for the single curve of a hot spot definition.
/// </summary>
public class SnCurveJsonBase : IEquatable<SnCurveJsonBase>
{
    [Required]
    public string Institution { get; init; }
    [Required]
    public string Name { get; init; }


    public bool Equals(SnCurveJsonBase other)
    {
        return other != null && this.Institution == other.Institution && this.Name == other.Name;
    }

    public override bool Equals(object obj) => this.Equals(obj as SnCurveJsonBase);

    public override int GetHashCode()
    {
        // Only include fields that participate in equality
        return HashCode.Combine(Institution, Name);
    }

    public static bool AreEqual(SnCurveJsonBase thisOne, SnCurveJsonBase other)
    {
        return thisOne!=null?thisOne.Equals(other):false;
    }



}

public class AngularToleranceJson : IEquatable<AngularToleranceJson>
{
    [Required]
    public SesamFatigueAngleUnit Unit { get; init; }
    [Required]
    public double Angle { get; init; }

    public bool Equals(AngularToleranceJson other)
    {
        // Units must match exactly and no conversion is done, so the same angle given in two
        // different units compares unequal.
        return other != null
            && this.Unit == other.Unit
            && Math.Abs(this.Angle - other.Angle) < 1e-15;
    }

    public override bool Equals(object obj) => this.Equals(obj as AngularToleranceJson);

    public override int GetHashCode()
    {
        // Only include fields that participate in equality
        return HashCode.Combine(Unit, Angle);
    }

    public static bool AreEqual(AngularToleranceJson thisOne, AngularToleranceJson other)
    {
        return thisOne!=null?thisOne.Equals(other):false;
    }
}

/// <summary>
/// Wraps one coordinate vector; used both for the weld normal line and for the weld direction.
/// </summary>
public class WeldNormalLineJson : IEquatable<WeldNormalLineJson>
{
    [Required]
    public CoordinatesJson Vector { get; init; }

    
    public bool Equals(WeldNormalLineJson other)
    {
        return other != null && CoordinatesJson.AreEqual(this.Vector, other.Vector);
    }

    public override bool Equals(object obj) => this.Equals(obj as WeldNormalLineJson);

    public override int GetHashCode()
    {
        // Only include fields that participate in equality
        return this.Vector?.GetHashCode() ?? 0;
    }

    public static bool AreEqual(WeldNormalLineJson thisOne, WeldNormalLineJson other)
    {
        return thisOne!=null?thisOne.Equals(other):false;
    }
}

public class HotSpotJson : IEquatable<HotSpotJson>
{
    [Required]
    public int CheckPointId { get; init; }
    [Required]
    public int Node { get; init; }
    [Required]
    public CoordinatesJson Coordinates { get; init; }


    public bool Equals(HotSpotJson other)
    {
        // Check point id and node compare exactly; coordinates are left to
        // CoordinatesJson.AreEqual and are not part of the hash.
        return other != null
            && this.CheckPointId == other.CheckPointId
            && this.Node == other.Node
            && CoordinatesJson.AreEqual(this.Coordinates, other.Coordinates);
    }

    public override bool Equals(object obj) => this.Equals(obj as HotSpotJson);

    public override int GetHashCode()
    {
        // Only include fields that participate in equality
        return HashCode.Combine(CheckPointId, Node);
    }

    public static bool AreEqual(HotSpotJson thisOne, HotSpotJson other)
    {
        return thisOne!=null?thisOne.Equals(other):false;
    }
}

public class HotSpotPatchJson : IEquatable<HotSpotPatchJson>
{
    /// <summary>
    /// Sets WeldedJoint as the patch type, so an instance whose PatchType is not given in an
    /// initializer keeps this value.
    /// </summary>
    public HotSpotPatchJson()
    {
        PatchType = SesamFatigueHotSpotPatchType.WeldedJoint;
    }
    [Required]
    public SesamFatigueHotSpotPatchType PatchType { get; init; }
    [Required]
    public List<int> StartNodes { get; init; }
    [Required]
    public List<int> Elements { get; init; }

    public bool Equals(HotSpotPatchJson other)
    {
        // The node and element lists go to CompareVector.Compare, while the hash uses only their
        // counts.
        return other != null
            && this.PatchType == other.PatchType
            && CompareVector.Compare(this.StartNodes,other.StartNodes)
            && CompareVector.Compare(this.Elements, other.Elements);
    }

    public override bool Equals(object obj) => this.Equals(obj as HotSpotPatchJson);

    public override int GetHashCode()
    {
        // Only include fields that participate in equality
        return HashCode.Combine(PatchType, StartNodes?.Count, Elements?.Count);
    }

    public static bool AreEqual(HotSpotPatchJson thisOne, HotSpotPatchJson other)
    {
        return thisOne!=null?thisOne.Equals(other):false;
    }
}

/// <summary>
/// Collects hot spots under one header; both properties are marked Required.
/// </summary>
public class SifHotSpotModelJson : ISifHotSpotModelJson
{
    [Required]
    public SifHeaderJson Header { get; set; }
    [Required]
    public List<SifHotSpotJson> Hotspots { get; set; }
}
