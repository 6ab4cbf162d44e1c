/*
 * Input for InputFilePlaceholderSubstitutorTask: the file paths to read and write and the times
 * substituted into the file.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Uls.ExecutionModel
{
    public class InputFilePlaceholderSubstitutorContext
    {
        public double EndTime { get; set; }

        public string? InputFile { get; set; }

        public string? OutputFile { get; set; }

        public double StartTime { get; set; }
    }
}
