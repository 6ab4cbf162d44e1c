/*
 * Settable directive that prints as DIRECTORIES followed by each directory option that has a
 * non-empty value.
 */
namespace MELVENIX.Sesam.Core.Directives.Settable
{
    using System.Text;
    public class Directories : ExecutionDirective<ISettable>, ISettable
    {
        public string InputDirectory { get; set; }

        public string OutputDirectory { get; set; }

        public override string ToString()
        {
            // Starts with a space. With InputDirectory "in" and OutputDirectory null, the result
            // is " DIRECTORIES INPUT-DIR 'in'". This override replaces the base one, so any
            // Specification is not printed.
            var stringBuilder = new StringBuilder(" DIRECTORIES");
            if (!string.IsNullOrEmpty(InputDirectory))
            {
                stringBuilder.Append($" INPUT-DIR '{InputDirectory}'");
            }

            if (!string.IsNullOrEmpty(OutputDirectory))
            {
                stringBuilder.Append($" OUTPUT-DIR '{OutputDirectory}'");
            }

            return stringBuilder.ToString();
        }
    }
}
