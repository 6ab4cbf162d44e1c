namespace MELVENIX.Sesam.SifApi.Storage.Fatigue
{
    /// <summary>
    /// One damage row for a result point, sector and critical plane.
    /// </summary>
    public interface IResultPointDamageResult
    {
        //1 Pointer to the DB row (DAMAGE_RESULT entry) to which the resultpoint belongs.
        int ResultPointNumber { get; }
        //2 Result case
        int ResultCase { get; }
        //3 Entity number in FEM model (Sesam UD). 
        int SesamEntityNumber { get; }
        //4 Damage
        double Damage { get; }
        //5 Number of cycles
        double NumberOfCycles { get; }
        //6 The index in the set of sectors for which damage is calculated.
        int SectorIndex { get; }
        //7 The index in the set of critical planes for which damage is calculated. 
        int CriticalPlaneIndex { get; }

    }
}
