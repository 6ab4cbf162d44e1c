/*
 * Contract for a material: an id, a column-major order flag, and two double arrays, T and Data.
 */
namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface ISesamCoreMaterial
    {
        int Id { get; }
        bool ColumnMajorOrder { get; }
        double[] T { get; }
        double[] Data { get; }
    }
}
