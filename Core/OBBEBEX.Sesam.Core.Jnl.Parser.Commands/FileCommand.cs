/*
 * Turns a FILE statement's parse context into an execution action for EXIT, OPEN or TRANSFER of a
 * super element, chosen by which child rule is present and checked in that order. Each branch
 * reads leaf texts, normalises quotes and the NONE keyword, and wraps a directive object through
 * Commands.File<T> with a factory lambda. A statement that matches none of the branches returns
 * null, which JnlCommandVisitor treats as unrecognised and does not add.
 */
using Antlr4.Runtime.Misc;
using MELVENIX.Sesam.Core;
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.File;
using JnlParser;

namespace OBBEBEX.Sesam.Core.Jnl.Parser.Commands
{
    public class FileCommand
    {
        public static IExecutionAction VisitFileStatement([NotNull] JnlParser.JnlParser.FileStatementContext context, IJnlVisitor<object> visitor)
        {
            switch (context)
            {
                case var _ when context.exitModule() != null:
                    return FileExitCommand(context.exitModule(), visitor);
                case var _ when context.openFile() != null:
                    return FileOpenCommand(context.openFile(), visitor);
                case var _ when context.transferSuperElement() != null:
                    return FileTransferCommand(context.transferSuperElement(), visitor);
            }

            return null;
        }

        private static IExecutionAction FileExitCommand(JnlParser.JnlParser.ExitModuleContext exitModuleC, IJnlVisitor<object> visitor)
        {
            // Exit carries no data, so neither the context nor the visitor is read.
            return MELVENIX.Sesam.Core.Commands.File<Exit>(a =>
            {
                return new Exit();
            });
        }

        private static IExecutionAction FileOpenCommand(JnlParser.JnlParser.OpenFileContext openFileContext, IJnlVisitor<object> visitor)
        {
            // Optional: Visit prefix definition
            var filePrefix = openFileContext.filePrefix() != null ? (string)visitor.VisitFilePrefix(openFileContext.filePrefix()) : string.Empty;
            var fileName = openFileContext.fileName()?.GetText();
            // Only the two exact, case-sensitive keywords are recognised; a missing or different
            // file type becomes FileType.UnKnown.
            var fileType = openFileContext.fileType()?.GetText() switch
            {
                "SIN-DIRECT-ACCESS" => FileType.SinDirectAccess,
                "CAPACITY-MODEL" => FileType.CapacityModel,
                _ => FileType.UnKnown
            };
            // Strips single quotes from both ends, so "'jacket'" becomes "jacket"; a null value
            // becomes an empty string.
            filePrefix = filePrefix?.Trim('\'') ?? string.Empty;
            fileName = fileName?.Trim('\'') ?? string.Empty;
            // When SIN-DIRECT-ACCESS has a single name and no file name, that lone value is moved
            // from prefix to file name; for example, prefix "model" with no name gives FileName
            // "model" and FilePrefix "".
            if(fileType == FileType.SinDirectAccess && string.IsNullOrEmpty(fileName))
            {
                fileName = filePrefix;
                filePrefix = string.Empty;// fileName is provided without prefix
            }
            // The lambda captures the already normalised locals and builds a fresh OpenFile from
            // them each time it is invoked.
            return MELVENIX.Sesam.Core.Commands.File<OpenFile>(a =>
            {
                return new OpenFile()
                {
                    FilePrefix = filePrefix,
                    FileName = fileName,
                    FileType = fileType
                };
            });
        }
        private static IExecutionAction FileTransferCommand(JnlParser.JnlParser.TransferSuperElementContext transferSuperElement, IJnlVisitor<object> visitor)
        {
            // The cast relies on VisitSuperElement returning a boxed int; JnlCommandVisitor does
            // this and gives 0 for non-numeric text.
            var superElement = (int)visitor.VisitSuperElement(transferSuperElement.superElement());
            // The super element name and load set name are kept as raw token text, and their
            // quotes are not trimmed.
            var superElementName = transferSuperElement.superElementName()?.GetText();
            var loadSetName = transferSuperElement.loadSetName()?.GetText();
            var descriptionText = transferSuperElement.description()?.GetText();
            string description;//can only be none or the help string
            // ToUpper makes the NONE test case-insensitive, so "none" also gives an empty
            // description; a missing description stays null.
            if (descriptionText?.ToUpper() == "NONE")
            {
                description = string.Empty;
            }
            else
            {
                description = descriptionText?.Trim('\'');
            }
            return MELVENIX.Sesam.Core.Commands.File<TransferSuperElement>(a =>
            {
                return new TransferSuperElement()
                {
                    SuperElement = superElement,
                    SuperElementName = superElementName,
                    LoadSetName = loadSetName,
                    Description = description
                };
            });
        }
    }
}
