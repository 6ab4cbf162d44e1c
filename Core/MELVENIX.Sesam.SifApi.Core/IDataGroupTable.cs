namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// There are different dimensions of the DataGroups:
/// 1) All - I.e. for all DataGroups allocated in the SIN-file
/// 2) Given - The forseen allocation specified in the ALLOCATE header in the 
///    beginning of the SIN-file. All DataGroups are allocated according to this
///    allocation specification when the dimensions are not specified by the user.
///    Exception: Control interlocks (used in tool connection with Genie for examples)
///    and some DataGroups are foreseen and verified to be written with different 
///    dimensions.
/// 3) Assigned - The user can assign explicit variables to dimensions. E.g. I=4.
///    The assigned dimension will there override the given one.
/// </summary>
public interface IDataGroupTable
{
    /// <summary>
    /// Number of header bytes consumed while decoding this table.
    /// </summary>
    int NumberOfBytesDecoded { get; }
    string DataGroupName { get; }
    long DataGroupTableTypeDefinitionCode { get; }
    long DataGroupTypeCode { get; }
    long NumberOfFields { get; }
    long RawDataGroupTableAddress { get; }
    long NumberOfDataGroups { get; }
    /// <summary>
    /// The raw address and the current address are kept apart. Only the current address can be
    /// changed.
    /// </summary>
    long DataGroupTableAddress { get; set; }
    IDataGroupTableDimension AllocatedDimension { get; }
    IDataGroupTableDimension AssignedDimension { get; }

    /// <summary>
    /// List information is used exclusively. Note that if indexInfo.Count == 2 then
    /// the index is specified as a third index with range 1 to 1.
    /// </summary>
    /// <param name="indexInfo"></param>
    void UpdateAssignedDimension(int[] indexInfo);
}
