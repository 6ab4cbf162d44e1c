/*
 * Result row for screening runs, keyed by element number.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results.Dto;

public class ScreeningAccumulationResultRow : BaseFlsAccumulationResultRow
{

    public int ElementNumber { get; set; }
}
