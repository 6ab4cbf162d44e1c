/*
 * Carries the LOHI content, time points and load count that SFileGenerator builds and passes to
 * SFileWriter.WriteSFile.
 */
namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.SFile
{
    public class SFileModel
    {
        public string LohiCommandContent { get; init; }
        public TimeSpecification TimeSpecification { get; init; }
        public LoadsSpecification LoadsSpecification { get; init; }
    }
}
