using System;

using OBBEBEX.Sigma.Scripting.Core;
using OBBEBEX.Sigma.Scripting.JavaScript;

namespace OBBEBEX.Sigma.Scripting
{
    /// <summary>
    /// A flags enum, so further binding options can be combined with ExactBinding bitwise.
    /// </summary>
    [Flags]
    public enum ArgumentBindingFlags
    {
        None = 0,
        ExactBinding = 1,
    }

    /// <summary>
    /// The compound assignment forms that the parser distinguishes from plain assignment.
    /// </summary>
    public enum AssignmentType
    {
        Equals,
        Plus_Equals,
        Minus_Equals,
        Multiply_Equals,
        Divide_Equals,
    }

    internal enum UnaryOperator
    {
        Not,
        Minus
    }

    internal enum BinaryOperator
    {
        /// <summary> '+': plus sign </summary>
        Plus,
        /// <summary> '-': minus sign </summary>
        Minus,
        /// <summary> '*': asterisk </summary>
        Times,
        /// <summary> '/': forward slash </summary>
        Division,
        /// <summary>
        /// Power and Like have no symbol comment; their spelling depends on the grammar.
        /// </summary>
        Power,
        /// <summary>'%' Percent</summary>
        Mod,

        Like,

        /// <summary> '&amp;&amp;' </summary>
        And,

        /// <summary> '||' </summary>
        Or,

        /// <summary> '&gt;' </summary>
        GT,

        /// <summary> '&lt;' </summary>
        LT,

        /// <summary> '&lt;=' </summary>
        LE,

        /// <summary> '&gt;=' </summary>
        GE,

        /// <summary> '==' </summary>
        Eq,

        /// <summary> '!=' </summary>
        NEq,

        /// <summary>
        /// Implicit appears to mark operators without an explicit symbol; it is not among the
        /// documented tokens above.
        /// </summary>
        Implicit
    }

    public interface IBlockExecution
    {
        object EvaluateBlock(JavaScriptElement block, IContext context);
    }

    /// <summary>
    /// Lets an object run hooks around a block evaluated in its scope; the after hook receives the
    /// block's result.
    /// </summary>
    public interface IBlockObject
    {
        void BeforeEvaluateBlock(IContext context, ObjectBlockExpression expression);
        void AfterEvaluateBlock(IContext context, ObjectBlockExpression expression, object blockReturn);
    }
}

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    public interface IExpressionParser : IExpression
    {
        JavaScriptElement ExpressionTree
        {
            get;
        }
    }
}
