using System;
using System.Reflection;
using OBBEBEX.Sigma.Scripting.JavaScript;
using static OBBEBEX.Sigma.Scripting.JavaScript.MemberExpression;
using OBBEBEX.Sigma.Scripting.Core;

using com.calitha.goldparser;

namespace OBBEBEX.Sigma.Scripting
{
    public class AssignmentElement : JavaScriptElement
    {

        private AssignmentType _assignmentType;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssignmentElement"/> class.
        /// </summary>
        /// <param name="token">The token.</param>
        public AssignmentElement(Token token) : base(token) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssignmentElement"/> class.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="type">The type of assignment.</param>
        public AssignmentElement(Token token, AssignmentType type) : base(token)
        {
            _assignmentType = type;
        }
       
        /// <summary>
        /// Gets or sets the type of assignment.
        /// </summary>
        /// <value>The type of assignment.</value>
        public AssignmentType AssignmentType
        {
            get { return _assignmentType; }
            set { _assignmentType = value; }
        }

        /// <summary>
        /// Executes on server side.
        /// </summary>
        /// <param name="context">The execution context</param>
        /// <param name="input">The input object.</param>
        public override object Evaluate(IContext context, object input)
        {
            // The token is expected to be a three-part rule: target at position 0, operator at 1
            // and value expression at 2.
            NonterminalToken nToken = Token as NonterminalToken;
            object obj;
            JavaScriptElement variable = nToken.Tokens[0].UserObject as JavaScriptElement;
            JavaScriptElement expression = nToken.Tokens[2].UserObject as JavaScriptElement;

            // Add the member invocation / member access to the execution chain
            obj = expression.Evaluate(context, input);

            // A deferred member invocation here means the expression was never completed to a value
            if (obj is DeferredMemberInvocation)
            {
                DeferredMemberInvocation m = obj as DeferredMemberInvocation;
                // If obj is of type DeferredMemberInvocation, create an exception with a more meaningful message
                var  exceptionMsg = "The expression {0} is incomplete. Check if member {1} of type {2} is misspelled or should be called as a method. Line {3}, column {4}";
                string ex = string.Format(exceptionMsg, expression.Expression, m.MemberName, m.Target.GetType().FullName, expression.LineNo, expression.ColumnNo);
                LogUtility.Error(ex, null);
                throw new ScriptException(ex, LineNo, ColumnNo);
            }
            // Null when the right-hand side evaluated to null; in that case "+=" skips the
            // addition and the variable is simply assigned null.
            var objType = obj?.GetType();

            // If the operator is +=, the target object should be interrogated for a corresponding method
            if (_assignmentType == AssignmentType.Plus_Equals)
            {
                // The current value of the target is read with a null input because it is the
                // variable itself, not a member of the piped input.
                var sum = variable.Evaluate(context, null);                
                if (sum != null && objType != null)
                {
                    var sumType = sum.GetType();

                    // A user-defined operator+ taking exactly the current value's type and the new
                    // value's type is preferred, e.g. adding two values of a type that defines
                    // op_Addition.
                    var addMethod = sumType.GetMethod("op_Addition", new[] { sumType, objType });
                    // Numbers and strings have no op_Addition method: they add as "+" does.
                    if (_IsNumeric(sum) && _IsNumeric(obj))
                        obj = sum is int && obj is int ? (object)((int)sum + (int)obj) : Convert.ToDouble(sum) + Convert.ToDouble(obj);
                    else if (sum is string || obj is string)
                        obj = string.Concat(sum, obj);
                    else if (addMethod != null)
                    {
                        // Invoke the op_Addition method
                        obj = addMethod.Invoke(null, new[] { sum, obj });
                    }
                    else
                    {
                        // With no operator, the target is treated as a list when it is, or is
                        // assignable from, List<T> of the value's type; an int added to a
                        // List<int> is appended in place.
                        var listType = typeof(System.Collections.Generic.List<>).MakeGenericType(objType);
                        if (sumType.Equals(listType)  || sumType.IsAssignableFrom(listType))
                        {
                            listType.GetMethod("Add", new[] { objType }).Invoke(sum, new[] {obj});
                            // The same list instance is reassigned, so the variable keeps its
                            // identity and only gains the new item.
                            obj = sum;
                        }
                        else
                        {
                            var exceptionMessage = "Unable to add objects of types " + objType.Name + " to " + sumType.Name;                            
                            LogUtility.Error(exceptionMessage, null);
                            throw new Exception(exceptionMessage);
                        }
                    }
                }
            }
            else if (_assignmentType != AssignmentType.Equals)
            {
                // "-=", "*=" and "/=" compute as "-", "*" and "/" do.
                var op = _assignmentType == AssignmentType.Minus_Equals ? BinaryOperator.Minus
                    : _assignmentType == AssignmentType.Multiply_Equals ? BinaryOperator.Times : BinaryOperator.Division;
                obj = BinaryExpression.Compute(op, variable.Evaluate(context, null), obj);
            }
            // Assignment happens for every operator, including "+=" when either side was null, in
            // which case the plain right-hand value is stored.
            variable.Assign(context, obj);
            return obj;
        }

    }
}
