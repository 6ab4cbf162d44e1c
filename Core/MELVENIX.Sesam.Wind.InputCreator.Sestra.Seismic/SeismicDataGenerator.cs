using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.NewDataMerger;
using MELVENIX.Sesam.Wind.NewDataMerger.Seismic;

namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.Seismic;

/// <summary>
/// With multiple loads files the seismic loads are not merged into the wave loads file: they get a
/// loads file of their own (BNDISPL cards of the prescribed nodes, in internal node numbers) beside
/// the other loads files of the load case.
/// </summary>
public class SeismicDataGenerator : SeismicOperatorBase
{
    public const string SeismicLoadsFileName = "X_Seismic_L1.FEM";

    public SeismicDataGenerator(SeismicDataConfiguration configuration) : base(configuration) { }

    public override (bool, string) Execute()
    {
        try
        {
            if (Configuration.InternalNodeNumbersToApplySeismicLoadsTo == null || !Configuration.InternalNodeNumbersToApplySeismicLoadsTo.Any())
                return (true, SeismicMerger.OkMessage);
            if (string.IsNullOrEmpty(Configuration.SeismicAccelerationDataFile) && string.IsNullOrEmpty(Configuration.SeismicDisplacementDataFile))
                throw new ArgumentException("No Seismic data files provided.");

            var (accelerationCards, displacementCards) = GetConvertedSeismicCards();
            var cards = new SeismicMerger(Configuration).CheckAndInterpolateCards(accelerationCards, displacementCards);
            var loadsFile = Path.Combine(Configuration.LoadCaseWorkingDirectory, SeismicLoadsFileName);
            FileUtils.DeleteFileIfExists(loadsFile);
            using (var writer = FileUtils.StreamWriterWithRetry(loadsFile, false))
            {
                SeismicMerger.WriteSeismicAccelerationsToFile(writer, cards);
                writer.WriteLine("IEND     0.00000000E+00  0.00000000E+00  0.00000000E+00  0.00000000E+00");
            }
            return (true, SeismicMerger.OkMessage);
        }
        catch (Exception e)
        {
            return (false, e.Message);
        }
    }
}
