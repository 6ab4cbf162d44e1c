using MELVENIX.Sesam.Sif.Decoder;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    /// <summary>
    /// Writes a copy of the Wadam input file that asks for dynamic pressures (DYNPRESS card, see <see cref="WadamInputFileWriter"/>).
    /// </summary>
    public class WadamDynamicPressureInputWriter(string wadamFilePath)
    {
        public void SetupDynamicPressure(string outputPath, FileUpdateTracker fileUpdateTracker)
            => WadamInputFileWriter.Modify(wadamFilePath, outputPath, WadamInputFileWriter.DateCard(fileUpdateTracker), new SifData("DYNPRESS", 1));
    }
}
