using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.RecTool.RecTool1;

/// <summary>
/// Holds the data related to a given time step during the time marching. 
/// </summary>
public struct TimeStepData
{
    /// <summary>
    /// The data from the RDRESREF record with the result case data that apply to the current time step.
    /// </summary>
    public Rdresref ResultCaseData { get; set; }

    /// <summary>
    /// The nodal displacements at the current time step. The order of the array is the same as the order of the RVNODDIS records in the input *.SIF file. 
    /// </summary>
    public Rvnoddis[] NodalDisplacements { get; set; }
}
