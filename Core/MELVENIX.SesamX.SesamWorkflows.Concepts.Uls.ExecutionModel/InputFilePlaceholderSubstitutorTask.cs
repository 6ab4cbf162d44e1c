/*
 * Reads a text file, replaces two buckling time placeholders, and writes the result to the output
 * path.
 */
using System;
using System.IO;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Uls.ExecutionModel
{
    public class InputFilePlaceholderSubstitutorTask : ExecutableTaskBase<InputFilePlaceholderSubstitutorContext>
    {
        protected override void ExecuteTask(IScope scope, InputFilePlaceholderSubstitutorContext data)
        {
            // A missing or empty input path ends the task quietly without writing any output.
            if (string.IsNullOrEmpty(data.InputFile) || !File.Exists(data.InputFile))
            {
                return;
            }

            var content = File.ReadAllText(data.InputFile);
            // Invariant culture keeps the decimal point, so 12.5 is written as "12.5" in every
            // locale.
            content = content.Replace("#BUCKLINGSTART#", data.StartTime.ToString(System.Globalization.CultureInfo.InvariantCulture))
                             .Replace("#BUCKLINGEND#", data.EndTime.ToString(System.Globalization.CultureInfo.InvariantCulture));

            File.WriteAllText(data.OutputFile!, content);
        }
    }
}
