using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Implementation of <see cref="ISestraResultQuery"/>.
/// Wraps access to the Sestra analysis results.
/// </summary>
public class SestraResultQuery : ISestraResultQuery, IDisposable, ISestraResultQueryForTest
{
    private readonly SifApi.Core.ISifDataReader _sifDataReader;

    /// <summary>
    /// Opens access to the Sestra analysis results identified by <paramref name="location"/>,
    /// <paramref name="resultFileName"/> and <paramref name="outputFolder"/>.
    /// </summary>
    /// <param name="location">The location of the result database.</param>
    /// <param name="resultFileName">The name of the result file.</param>
    /// <param name="outputFolder">The output folder path.</param>
    public SestraResultQuery(string location, string resultFileName, string outputFolder)
    {
        // Only the CoreModel reader is kept, and this object disposes it.
        _sifDataReader = UlsCoreModel.Get(nameof(SestraResultQuery), location, resultFileName, outputFolder).CoreModel;
    }

    /// <inheritdoc />
    public List<Rdresref> GetFiniteElementResultCases()
    {
        return DecoderExternalHelpers.GetRdresref(_sifDataReader);
    }

    /// <inheritdoc />
    public List<INodeDisplacement> GetNodalDisplacements(int ires, List<Point> elementNodes)
    {
        return FiniteElementExternalHelpers.GetNodalDisplacements(ires, elementNodes, _sifDataReader);
    }

    /// <inheritdoc />
    public SifApi.Core.ISifDataReader SifDataReader => _sifDataReader;

    /// <inheritdoc />
    public void Dispose()
    {
        // The null-conditional call lets Dispose run on a reader that was never set without
        // throwing.
        _sifDataReader?.Dispose();
    }
}
