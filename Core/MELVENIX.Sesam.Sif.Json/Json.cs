/*
 * Declares the enum vocabularies and read-only interfaces that the SIF JSON models expose for
 * sections, stiffeners and buckling data. The interfaces nest: a stiffener lists plate
 * connections, each connection lists section connections, and those refer to sections through an
 * integer SectionId, the same key IEntSection carries. Enum members take implicit values from zero
 * in declaration order, so reordering or inserting members changes their numbers wherever they are
 * stored as integers.
 */
namespace MELVENIX.Sesam.Sif.Json; 

using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using NJsonSchema.NewtonsoftJson.Generation;
using NJsonSchema.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// Bar has the value zero, so a default EntSectionTypes reads as Bar rather than as an unset value.
/// </summary>
public enum EntSectionTypes
{
    Bar,
    Box,
    BoxedPlateGirder,
    Channel,
    Cone,
    DoubleWebPlateGirder,
    IorH,
    L,
    Pipe,
    UnsymmetricalIorH,
    HP,
}

public enum EntEntityType
{
    Plate,
    Stiffener,
    Group,
}

public enum EntCapacityModelType
{
    SCM1,
    SCM2,
    SCM3,
    SCM4,
    GCM1,
    GCM2,
    GCM3,
    GCM4,
    Veer,
}

public enum EntStiffenerConnection
{
    Centric,
    Eccentric,
}

public enum EntSupportType
{
    Continuous,
    Sniped,
}

public enum EntStiffenerType
{
    Bar,
    Beam,
    Shell,
    Hybrid,
}

public enum EntStiffenerFunction
{
    Stiffener,
    Girder,
}

public enum EntBoundaryType
{
    Longitudinal,
    Transverse,
}

public enum EntStressDirectionType
{
    Snd,
    Swd,
    Ssd,
    Sed,
}

/// <summary>
/// NotSet comes first, so a default value or a missing field reads as NotSet, not class I.
/// </summary>
public enum CrossSectionClass
{
    NotSet, 
    /// <summary>
    /// The classes run from I=1 to IV=4, so casting a class to int gives its class number, and
    /// NotSet gives 0.
    /// </summary>
    I,
    II,
    III,
    IV
}

/// <summary>
/// Marker interface for SIF administrator DTOs.
/// </summary>
public interface ISifAdministrator
{
    /// <summary>
    /// List of relative or absolute file paths associated with the admin context.
    /// </summary>
    public List<string> Files { get; }
}

/// <summary>
/// Every member is get-only, so callers can read a buckling model through this interface but cannot
/// change it.
/// </summary>
public interface ISifBucklingModel
{
    public SifHeaderJson Header { get; }
    public EntEngineeringLimitsTolerances EngineeringLimitsTolerances { get; }
    public IReadOnlyList<EntSGCMn> BucklingModels { get; }
}

public interface ISifCodeCheckPanelJson
{
    /// <summary>
    /// Elements is the only settable member in these interfaces, so callers can replace a panel's
    /// element list.
    /// </summary>
    public List<int> Elements { get; set; }
}

public interface IEntSection
{
    public int SectionId { get; }
    public string SectionName { get; }
    public EntSectionTypes SectionType { get; }
    public SectionParametersIndependent SectionParameters { get; }
    public SectionGeneralProperties SectionGeneral { get; }
}

public interface IEntPlateConnection
{
    public int ConnectionNodeId{ get; }
    /// <summary>
    /// Each connection pairs one node id with the sections attached there, and each of those
    /// sections carries its own orientation and eccentricity.
    /// </summary>
    public IReadOnlyList<IEntSectionConnection> ConnectedSections { get; }
}

public interface IEntSectionConnection
{
    public int SectionId { get; }
    public SectionOrientation Orientation { get; }
    public SectionEccentricity Eccentricity { get; }
}

public interface IEntStiffener
{
    public int Id { get; }
    public string Name { get; }
    public EntEntityType Type { get; }
    public EntStiffenerType StiffenerType { get; }
    public EntStiffenerFunction StiffenerFunction { get; }
    public EntStiffenerConnection StiffenerConnection { get; }
    public EntSupportType SupportAtFirstCrossSection { get; }
    public EntSupportType SupportAtSecondCrossSection { get; }
    public Material Material { get; }
    public IReadOnlyList<IEntPlateConnection> StiffenerSections { get; }
    /// <summary>
    /// Sections holds the section data itself, while StiffenerSections reaches sections through
    /// their SectionId values.
    /// </summary>
    public IReadOnlyList<IEntSection> Sections { get; }
    public IReadOnlyList<int> FiniteElements { get; }
    public EntStiffenerBucklingData BucklingData { get; }
}

public interface IEntStiffenerForGirder
{
    /// <summary>
    /// A girder's stiffener has one section and a spacing, not the per-node lists that
    /// IEntStiffener has.
    /// </summary>
    public double StiffenerSpacing { get; }
    public YesNo ContinuousStiffeners { get; }
    public IEntSection Section { get; }
}
