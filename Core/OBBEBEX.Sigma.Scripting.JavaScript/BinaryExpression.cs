/*
 * Evaluates one parsed binary JavaScript expression. The constructor reads the operator from the
 * middle token of the parse node. Evaluate evaluates the left operand, short-circuits && and ||,
 * then evaluates the right one and hands both to Compute. Compute picks the result by operand kind
 * in a fixed order: logic and equality first, then string joining, then int or double arithmetic
 * and comparison, and last the operands' own operators through dynamic binding. Errors other than
 * ScriptException are logged and rethrown as ScriptException with this expression's line and
 * column.
 */
using System;
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>
    /// "a op b" for the operators of BinaryOperator. Numbers compute as int while both sides are
    /// int (but division gives a double), else as double; "+" joins strings; other operands (such
    /// as quantities) use their own operators.
    /// </summary>
    public class BinaryExpression : JavaScriptElement
    {
        private readonly BinaryOperator _operator;

        public BinaryExpression(Token token) : base(token)
        {
            // Tokens 0 and 2 are the operands and token 1 is the operator symbol between them.
            switch (((NonterminalToken)token).Tokens[1].Text)
            {
                case "+": _operator = BinaryOperator.Plus; break;
                case "-": _operator = BinaryOperator.Minus; break;
                case "*": _operator = BinaryOperator.Times; break;
                case "/": _operator = BinaryOperator.Division; break;
                case "%": _operator = BinaryOperator.Mod; break;
                case "&&": _operator = BinaryOperator.And; break;
                case "||": _operator = BinaryOperator.Or; break;
                case ">": _operator = BinaryOperator.GT; break;
                case "<": _operator = BinaryOperator.LT; break;
                case "<=": _operator = BinaryOperator.LE; break;
                case ">=": _operator = BinaryOperator.GE; break;
                case "==": _operator = BinaryOperator.Eq; break;
                case "!=": _operator = BinaryOperator.NEq; break;
            }
        }

        public override object Evaluate(IContext context, object input)
        {
            var left = GetSubElement(0).Evaluate(context, input);
            // Short-circuit: in "a && b", when a is false, b is never evaluated and its side
            // effects never happen. Convert.ToBoolean turns 0 into false and any other number into
            // true.
            if (_operator == BinaryOperator.And && !Convert.ToBoolean(left))
                return false;
            if (_operator == BinaryOperator.Or && Convert.ToBoolean(left))
                return true;
            var right = GetSubElement(2).Evaluate(context, input);
            try
            {
                return Compute(_operator, left, right);
            }
            catch (Exception e) when (!(e is ScriptException))
            {
                var msg = $"Unable to compute {Expression}: {e.Message}. Line {LineNo}, column {ColumnNo}";
                LogUtility.Error(msg);
                throw new ScriptException(msg, LineNo, ColumnNo, e);
            }
        }

        /// <summary>
        /// "left op right" by the rules of this expression; AssignmentElement's "-=", "*=" and "/="
        /// compute by it too.
        /// </summary>
        internal static object Compute(BinaryOperator op, object left, object right)
        {
            // The int path needs both operands boxed as int, so 2 + 3L and 2 + 3.0 both compute as
            // double.
            bool numbers = _IsNumeric(left) && _IsNumeric(right);
            bool ints = left is int && right is int;
            switch (op)
            {
                case BinaryOperator.And:
                case BinaryOperator.Or:
                    // This is reached only when the left operand did not decide the result,
                    // because Evaluate already returned for false && and true ||. The right
                    // operand's truth value is therefore the result.
                    return Convert.ToBoolean(right);
                case BinaryOperator.Eq:
                    // Numeric equality compares as double, so 1 == 1.0 gives true, whereas Equals
                    // on a boxed int and a boxed double gives false.
                    return numbers ? Convert.ToDouble(left) == Convert.ToDouble(right) : Equals(left, right);
                case BinaryOperator.NEq:
                    return numbers ? Convert.ToDouble(left) != Convert.ToDouble(right) : !Equals(left, right);
            }
            // This runs before the numeric branch, so "a" + 1 gives "a1". The invariant culture
            // makes 1.5 + "" give "1.5" whatever the thread culture is.
            if (op == BinaryOperator.Plus && (left is string || right is string))
                return Convert.ToString(left, System.Globalization.CultureInfo.InvariantCulture) + Convert.ToString(right, System.Globalization.CultureInfo.InvariantCulture);
            if (numbers)
            {
                double l = Convert.ToDouble(left), r = Convert.ToDouble(right);
                switch (op)
                {
                    // For example, 7 + 2 gives int 9, but 7 + 2.0 gives double 9.0.
                    case BinaryOperator.Plus: return ints ? (object)((int)left + (int)right) : l + r;
                    case BinaryOperator.Minus: return ints ? (object)((int)left - (int)right) : l - r;
                    case BinaryOperator.Times: return ints ? (object)((int)left * (int)right) : l * r;
                    // Division always gives a double: 7 / 2 gives 3.5, not 3, and 1 / 0 gives
                    // positive infinity.
                    case BinaryOperator.Division: return l / r;
                    // 7 % 2 gives int 1. An int % 0 throws DivideByZeroException, which Evaluate
                    // wraps in a ScriptException.
                    case BinaryOperator.Mod: return ints ? (object)((int)left % (int)right) : l % r;
                    case BinaryOperator.GT: return l > r;
                    case BinaryOperator.LT: return l < r;
                    case BinaryOperator.LE: return l <= r;
                    // Only GE reaches the default, because And, Or, Eq and NEq returned earlier.
                    default: return l >= r;
                }
            }
            // Operands that are not both numeric, such as quantities with units, are bound to
            // their operator overloads at run time. When no such operator exists, the runtime
            // binder throws and Evaluate wraps the exception.
            dynamic a = left, b = right;
            switch (op)
            {
                case BinaryOperator.Plus: return a + b;
                case BinaryOperator.Minus: return a - b;
                case BinaryOperator.Times: return a * b;
                case BinaryOperator.Division: return a / b;
                case BinaryOperator.Mod: return a % b;
                case BinaryOperator.GT: return a > b;
                case BinaryOperator.LT: return a < b;
                case BinaryOperator.LE: return a <= b;
                default: return a >= b;
            }
        }
    }
}
