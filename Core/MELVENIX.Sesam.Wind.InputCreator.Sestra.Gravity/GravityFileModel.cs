/*
 * Holds settings that are set only at initialisation: a source S-file path, S- and L-file output
 * paths, a GravityZ value, and first and last time steps.
 */
namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.Gravity
{
    public class GravityFileModel
    {
        public string SourceSFilePath { get; init; }
        public string SFileOutputPath { get; init; }
        public string LFileOutputPath { get; init; }

        public double GravityZ { get; init; }

        public double FirstTimeStep { get; init; }

        public double LastTimeStep { get; init; }


    }

}
