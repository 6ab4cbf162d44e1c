using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using MELVENIX.Sesam.Core;
using OBBEBEX.Sesam.Core.Jnl.Parser;
using OBBEBEX.Sesam.Core.Jnl.Parser.Commands;
using Newtonsoft.Json;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.Core.Jnl.Parser
{
    public class JnlCommandHelper
    {
        /// <summary>
        /// It parses the provided statements and returns the list of execution commands. If a base error
        /// listener is not provided then one will be created by default and the related exception is
        /// thrown on return. If a base error listener is provided then the related exception 
        /// will not be thrown on return and it is the responsibility of the caller to validate the parser 
        /// errors from the provided circuit.
        /// </summary>
        /// <param name="errorListener">An optional error listener. Could be used to debug process</param>
        /// <param name="statements">The original JNL fatigue file loaded as string</param>
        /// <param name="ignoreParserErrors">Ignore parser errors</param>
        /// <exception cref="JnlParserException"></exception>
        public static List<IExecutionAction> ParseCommands(string statements, BaseErrorListener errorListener = null, bool ignoreParserErrors = false)
        {
            // Exact ambiguity detection lets the DiagnosticErrorListener added below report every
            // ambiguous decision, at the cost of slower prediction.
            var parser = new JnlParser.JnlParser(new CommonTokenStream(new JnlParser.JnlLexer(new AntlrInputStream(statements))))
            {
                Interpreter =
                {
                    PredictionMode = PredictionMode.LL_EXACT_AMBIG_DETECTION//https://github.com/antlr/antlr4/blob/master/doc/faq/general.md
                }
            };
            // Ambiguity reports go through NotifyErrorListeners, so they also reach the listeners
            // added below.
            parser.AddErrorListener(new DiagnosticErrorListener());
            // Stays null when the caller supplies a listener. That null is what stops the throw
            // below.
            JnlParserErrorListener listener = null;
            if (errorListener != null)
            {
                parser.AddErrorListener(errorListener);
            }
            else
            {
                listener = new JnlParserErrorListener();
                parser.AddErrorListener(listener);
            }

            // A tree is produced even with syntax errors. The visitor still runs, so commands from
            // valid statements are collected.
            var jnl = parser.command();
            var visitor = new JnlCommandVisitor();
            visitor.Visit(jnl);
            //if not ignoring parser error and an error listener has been created then 
            //raise the captured errors
            if (!ignoreParserErrors && listener != null && listener.HasErrors)
            {
                // The partly collected commands travel with the exception, so callers can still
                // use them.
                throw new JnlParserException(listener.ParserErrors, visitor.Commands);
            }
            return visitor.Commands;
        }

        public static string SerializeCommandsInJsonFormat(List<IExecutionAction> commands)
        {
            var jsonSetting = GetSerializerSettings();

            return JsonConvert.SerializeObject(commands, jsonSetting);
        }

        public static List<IExecutionAction> DeserializeCommandsFromJsonFormat(string commandsInJsonFormat)
        {
            var jsonSetting = GetSerializerSettings();

            return JsonConvert.DeserializeObject<List<IExecutionAction>>(commandsInJsonFormat, jsonSetting);
        }

        /// <summary>
        /// Both serialize and deserialize must share these settings. Auto writes $type for entries
        /// whose runtime type differs from IExecutionAction, and reading needs it to rebuild the
        /// concrete commands.
        /// </summary>
        private static JsonSerializerSettings GetSerializerSettings()
        {
            return new JsonSerializerSettings()
            {
                Formatting = Newtonsoft.Json.Formatting.Indented,
                TypeNameHandling = TypeNameHandling.Auto
            };
        }
    }
}
