namespace MELVENIX.Sesam.RecTool.Sif;

/// <summary>
/// Names of the interface file cards that the helpers read and write.
/// </summary>
public static class SifDataTypes
{
    public const string bgrav = "BGRAV";
    public const string gelmnt1 = "GELMNT1";
    public const string rblodcmb = "RBLODCMB";
    public const string rdnodres = "RDNODRES";
    public const string rdresref = "RDRESREF";
    public const string rvnoddis = "RVNODDIS";
}
