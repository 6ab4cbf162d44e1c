/*
 * Turns a parsed file statement into an execution action by checking three alternatives in a fixed
 * order (exit module, open file, transfer super element) and passing the first one present to the
 * supplied visitor. Each helper casts the visitor's result with `as`, so a result of another type
 * becomes null instead of throwing. JnlCommandVisitor.VisitStatement adds the action to its
 * command list only when it is not null.
 */
using MELVENIX.Json;
using MELVENIX.Sesam.Core;
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.File;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.File;
using MELVENIX.Sesam.Core.JsonConverter;
using Antlr4.Runtime.Misc;
using JnlParser;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;
using static JnlParser.JnlParser;

namespace OBBEBEX.Sesam.Core.Jnl.Parser.Commands
{
    public class FileCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IExecutionAction VisitFileStatement([NotNull] FileStatementContext context, IJnlVisitor<object> visitor)
        {
            // Exit is checked first, so it wins if the parse tree ever holds more than one
            // alternative.
            var exitModuleC = context.exitModule();
            if (exitModuleC != null)
            {
                return FileExitCommand(exitModuleC, visitor);
            }

            var openFileContext = context.openFile();
            if (openFileContext != null)
            {
                return FileOpenCommand(openFileContext, visitor);
            }

            var transferSuperElement = context.transferSuperElement();
            if (transferSuperElement != null)
            {
                return FileTransferCommand(transferSuperElement, visitor);
            }

            // None of the three alternatives matched, so there is no action to add.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IExecutionAction FileExitCommand(ExitModuleContext exitModuleC, IJnlVisitor<object> visitor)
        {
            // The exit action itself is built by the visitor's handler for this context; this
            // method only narrows the result to Exit.
            return visitor.Visit(exitModuleC) as Exit;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IExecutionAction FileOpenCommand(OpenFileContext openFileContext, IJnlVisitor<object> visitor)
        {
            return visitor.Visit(openFileContext) as OpenFile;

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IExecutionAction FileTransferCommand(TransferSuperElementContext transferSuperElement, IJnlVisitor<object> visitor)
        {
            return visitor.Visit(transferSuperElement) as TransferSuperElement;
        }
    }
}
