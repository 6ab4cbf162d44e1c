using System;
using System.IO;
using System.Linq;
using System.Text;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.SFile
{
    /// <summary>
    /// Writes an S-file from its model: the LOHI command, the load time (TILO) and output time (TOUT)
    /// commands, and the load case selection (LCOM), in 10-column fields (the first holds the name).
    /// </summary>
    public static class SFileWriter
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

        public static bool WriteSFile(string sFilePath, SFileModel model)
        {
            try
            {
                var builder = new StringBuilder();
                builder.AppendLine(model.LohiCommandContent);
                foreach (var command in new[] { TimeCommandType.TILO, TimeCommandType.TOUT })
                {
                    builder.AppendLine(Card(command.ToString(), model.TimeSpecification));
                }

                builder.AppendLine(Card("LCOM", model.LoadsSpecification));
                File.WriteAllText(sFilePath, builder.ToString());
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("WriteSFile " + Log.Debug(ex));
                return false;
            }
        }

        /// <summary>
        /// Option 2 (start, increment, end) on one line; option 1 (the list of points) with five points on
        /// the first line and seven on each continuation line.
        /// </summary>
        private static string Card(string name, SelectionSpecification selection)
        {
            var card = new StringBuilder(name.PadRight(4)).Append("    1.        0.");
            if (!selection.IsOption2)
            {
                return card.Append("        2.").Append(SFileHelper.DoubleToText(selection.Start))
                    .Append(SFileHelper.DoubleToText(selection.Increment ?? 0)).Append(SFileHelper.DoubleToText(selection.End)).ToString();
            }

            card.Append("        1.");
            for (var index = 0; index < selection.Steps.Length; index++)
            {
                if (index >= 5 && (index - 5) % 7 == 0)
                {
                    card.AppendLine().Append("        0.");
                }

                card.Append(SFileHelper.DoubleToText(selection.Steps[index]));
            }

            return card.ToString();
        }
    }
}
