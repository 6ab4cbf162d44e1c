using System;
using System.Collections.Generic;
using System.Linq;
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>
    /// The arguments of a call, "(a, b)", or the parameter names of a function, "a, b". A name in a
    /// parameter list evaluates to itself.
    /// </summary>
    public class ArgumentListElement : JavaScriptElement
    {
        public ArgumentListElement(Token token) : base(token)
        {
        }

        public IList<JavaScriptElement> Arguments
        {
            get
            {
                var arguments = new List<JavaScriptElement>();
                foreach (var e in SubElements.OfType<JavaScriptElement>())
                {
                    if (e is ArgumentListElement list)
                        arguments.AddRange(list.Arguments);
                    else if (!(e.Token is TerminalToken t) || t.Symbol.Name == "Identifier")
                        arguments.Add(e);
                }
                return arguments;
            }
        }

        public int NumberOfArguments => Arguments.Count;

        /// <summary>Gives an ArgumentList with the values; fills the input when it is one.</summary>
        public override object Evaluate(IContext context, object input)
        {
            var list = input as ArgumentList ?? new ArgumentList();
            foreach (var argument in Arguments)
            {
                list.ArgumentElements.Add(argument);
                list.ArgumentValues.Add(argument.Evaluate(context, null));
            }
            return list;
        }

        public void GetTypeList(IScope scope, Type inputType, IList<Type> types)
        {
            foreach (var argument in Arguments)
                types.Add(argument.ComputeType(scope, inputType));
        }
    }

    public class ArgumentList
    {
        public List<object> ArgumentValues { get; } = new List<object>();
        public List<JavaScriptElement> ArgumentElements { get; } = new List<JavaScriptElement>();
    }

    public delegate object ScriptFunctionDelegate(object[] arguments);

    /// <summary>An expression that a block "{ ... }" may follow, run with the expression's value as "this".</summary>
    public interface IBlockPrefixExpression
    {
    }

    public class BlockPrefixExpression : JavaScriptElement, IBlockPrefixExpression
    {
        public BlockPrefixExpression(Token token) : base(token)
        {
        }
    }

    public class BreakStatement : JavaScriptElement
    {
        public BreakStatement(Token token) : base(token)
        {
        }

        /// <summary>Break is signalled by throwing; the enclosing loop catches it.</summary>
        public override object Evaluate(IContext context, object input)
        {
            throw new BreakControlException();
        }
    }

    public class BreakControlException : Exception
    {
        public BreakControlException() : base("Break statement encountered.")
        {
        }
    }
}
