using MELVENIX.Json;
using MELVENIX.Sesam.Core;
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;
using Antlr4.Runtime.Misc;
using JnlParser;
using System.Runtime.CompilerServices;
using static JnlParser.JnlParser;

namespace OBBEBEX.Sesam.Core.Jnl.Parser.Commands
{
    public class RunCommand
    {
        /// <summary>
        /// Turns a parsed run statement into a fatigue, yield or buckling check by passing the
        /// matching sub-context to the visitor and casting its result with `as`.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IExecutionAction VisitRunStatement([NotNull] RunStatementContext context, IJnlVisitor<object> visitor)
        {
            var fatigueCheckRunContext = context.fatigueCheckRun();
            var ulsCheckRunContext = context.ulsCheckRun();

            // The fatigue branch is tested first, so it takes precedence when both run kinds are
            // present.
            if (fatigueCheckRunContext != null)
            {
                return visitor.Visit(fatigueCheckRunContext) as FatigueCheck;
            }
            else if (ulsCheckRunContext != null)
            {
                // Yield is checked before buckling; if a ULS run has neither, control falls
                // through to return null.
                if (ulsCheckRunContext.yieldCheckRun() is not null)
                    return visitor.Visit(ulsCheckRunContext.yieldCheckRun()) as YieldCheck;
                else if(ulsCheckRunContext.bucklingCheckRun() is not null)
                    return visitor.Visit(ulsCheckRunContext.bucklingCheckRun()) as BucklingCheck;
            }

            return null;
        }
    }
}
