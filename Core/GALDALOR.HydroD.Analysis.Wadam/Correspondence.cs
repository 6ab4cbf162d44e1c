namespace GALDALOR.HydroD.Analysis.Wadam;

/// <summary>
/// The correspondence concept of the workspace model (which Morison element stands for which pressure
/// area or Morison 3D element): the names of its table and of the table's columns.
/// </summary>
public static class Correspondence
{
    public enum Properties { CorrespondenceTable }
}

/// <summary>One row of the correspondence table.</summary>
public static class CorrespondenceItem
{
    public enum Properties
    {
        PressureAreaElement, Morison3DElement, MorisonModelElementNumber, MorisonModelSubElementNumber,
        HierarchyReferenceNumber, PanelModelElementNumber,
    }
}
