/*
 * Implements continue by throwing ContinueControlException when evaluated; the loops in
 * IterationStatement catch it to drop the rest of the current body and start the next pass.
 */
using System;
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;
namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    public class ContinueStatement : JavaScriptElement
    {
        public ContinueStatement(Token token) : base(token)
        {
        }

        public override object Evaluate(IContext context, object input)
        {
            throw new ContinueControlException();
        }
    }

    public class ContinueControlException : Exception
    {
        public ContinueControlException():base("Continue statement encountered.")
        {
        }
    }
}
