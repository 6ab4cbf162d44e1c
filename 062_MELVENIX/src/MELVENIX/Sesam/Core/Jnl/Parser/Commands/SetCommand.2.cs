/*
 * Turns a parsed JNL SET statement into a deferred Set action that writes a CSV setting through
 * the static SetCore members. The statement's second child decides whether the separator or the
 * CSV output target is set. The separator word is converted inside the action, so an unsupported
 * value throws only when the action runs. The object handed to these actions is ignored.
 */
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.STAADPro;
using Antlr4.Runtime.Misc;
using MELVENIX.Sesam.Core.Jnl.Parser;
using MELVENIX.Sesam.Core;
using System;
using JnlParser;

namespace MELVENIX.Sesam.Core.Jnl.Parser.Commands
{
    // This class encapsulates commands  
    // defined in JNL 'set_statement' rule
    public class SetCommand
    {
        public static IExecutionAction VisitSetStatement([NotNull] JnlParser.JnlParser.SetStatementContext context,
            IJnlVisitor<object> visitor)
        {
            var childContext = context.children.GetTreeNode(1);
            
            return childContext switch
            {
                JnlParser.JnlParser.CsvSeparatorContext csvContext => AssignCsvSeparatorCommand(csvContext),
                JnlParser.JnlParser.WriteToCsvContext writeToCsvContext => AssignWriteToCsvCommand(writeToCsvContext),
                _ => throw new NotImplementedException($"Unsupported JNL SET command {childContext.GetText()}."),
            };
        }

        /// <summary>
        /// Sets the CSV separator from the statement's word, via ParseTheSeparatorValue.
        /// </summary>
        public static IExecutionAction AssignCsvSeparatorCommand(
            JnlParser.JnlParser.CsvSeparatorContext csvSeparatorContext)
            => new Set(o => { SetCore.SEPARATOR(ParseTheSeparatorValue(csvSeparatorContext.FilenameOrVariable().GetText())); } );

        public static IExecutionAction AssignWriteToCsvCommand(
            JnlParser.JnlParser.WriteToCsvContext writeToCsvContext)
            => new Set(o => { SetCore.WRITE_TO_CSV(writeToCsvContext.FilenameOrVariable().GetText()); });

        /// <summary>
        /// Case-insensitive: "tab" gives a tab character and "space" a single space; any other word
        /// throws NotSupportedException.
        /// </summary>
        public static char ParseTheSeparatorValue(string separatorValue) => 
            separatorValue.ToUpper() switch
            {
                "TAB" => '\t',
                "SPACE" => ' ',
                _ => throw new NotSupportedException($"The given SET CSV_SEPARATOR '{separatorValue}' not supported."),
            };        
    }
}
