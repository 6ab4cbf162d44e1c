using System;
using System.IO;
using System.Linq;
using System.Text;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.SFile
{
    /// <summary>
    /// Writes an S-file from its model: the LOHI command, the load time (TILO) and output time (TOUT)
    /// commands, and the load case selection (LCOM), in 8-column names and 10-column fields.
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

        private static string Card(string name, SelectionSpecification selection)
        {
            var values = selection.IsOption2
                ? selection.Steps.Prepend(selection.Steps.Length).Prepend(2)
                : new[] { 1, selection.Start, selection.Increment ?? 0, selection.End };
            var card = new StringBuilder(name.PadRight(8));
            var fieldsOnLine = 0;
            foreach (var value in values)
            {
                if (fieldsOnLine == 4)
                {
                    card.AppendLine().Append(new string(' ', 8));
                    fieldsOnLine = 0;
                }

                card.Append(SFileHelper.DoubleToText(value));
                fieldsOnLine++;
            }

            return card.ToString();
        }
    }
}
