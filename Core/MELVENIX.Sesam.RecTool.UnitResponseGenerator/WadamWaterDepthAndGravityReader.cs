namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    /// <summary>
    /// Reads the water depth and gravity from the ENVIRON card of the Wadam input file (see <see cref="WadamInputFileWriter"/>).
    /// </summary>
    public class WadamWaterDepthAndGravityReader(string wadamFilePath)
    {
        /// <summary>Null when the file has no ENVIRON card with both values.</summary>
        public (double waterDepth, double gravity)? ReadWaterDepthAndGravity()
        {
            var environment = WadamInputFileWriter.Values(WadamInputFileWriter.ReadCards(wadamFilePath), "ENVIRON");
            return environment?.Length >= 2 ? (environment[0], environment[1]) : null;
        }
    }
}
