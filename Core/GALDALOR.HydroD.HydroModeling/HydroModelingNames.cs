namespace GALDALOR.HydroD.HydroModeling;

// Concepts of the hydro model in the current workspace model, as far as 017's HydroD 4 script
// translator names them: the translator writes their property and option names into the translated
// script.

/// <summary>One strip of a roll damping (strip) model.</summary>
public static class Strip
{
    public enum Properties { BilgeWidth, BilgeKeelSpecified }
}

/// <summary>One point of a specified bilge keel.</summary>
public static class BilgeItem
{
    public enum Properties { X, Z }
}

/// <summary>Where an element model is read from, besides a FEM file.</summary>
public enum ElementModelSourceType { OtherFormat, SectionHullMesh }

/// <summary>How a section patch is wetted; the numbers are those of the HydroD 4 patch codes.</summary>
public enum PatchType
{
    TotallySubmerged = 0,
    PartiallyWetPortSide = 1,
    PartiallyWetStarboardSide = -1,
    PartiallyWetPortSideNotContributingToWaterlines = 10,
    PartiallyWetStarboardSideNotContributingToWaterlines = -10,
    TotallyDry = 2,
}

/// <summary>Where the motion control springs act.</summary>
public enum SpringPosition { Unspecified, BowAndStern }
