/*
 * Evaluates a comma-separated expression list into a List<object>. The grammar nests lists to the
 * left, so each node holds the shorter list before it plus its own last value; Evaluate passes one
 * shared list down that chain, the innermost node adds the first value, and each outer node
 * appends its own value on the way back. A value that comes back as a DeferredMemberInvocation, a
 * member named but not invoked, is logged and raised as a ScriptException.
 */
using System.Collections.Generic;
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    public class ExpressionList : JavaScriptElement
    {
        private JavaScriptElement _listElement;
        private JavaScriptElement _valueElement;

        public ExpressionList(Token token): base(token)
        {
            System.Diagnostics.Debug.Assert(token is NonterminalToken);
            var myToken = token as NonterminalToken;
            // The single-element rule keeps only the value at sub-element 0; the comma rule keeps
            // the shorter list at 0 and the value after the comma at 2, skipping the comma itself
            // at 1.
            switch (myToken.Rule.Id)
            {
                case (int)JavaScriptConstants.Rule_ExpressionList_ExpressionElement:
                    _valueElement = this.GetSubElement(0) as JavaScriptElement;
                    break;
                case (int)JavaScriptConstants.Rule_ExpressionList_Comma:
                    _listElement = this.GetSubElement(0) as JavaScriptElement;
                    _valueElement = this.GetSubElement(2) as JavaScriptElement;
                    break;
            }
        }
        public override object Evaluate(IContext context, object input)
        {
            if (context is JavaScriptExecutionContext)
            {
                var jsContext = context as JavaScriptExecutionContext;
                // A canceled JavaScript run stops here and yields null without evaluating any
                // element.
                if (jsContext.IsCanceled) return null;
            }
            List<object> list;
            // A single-element node returns the evaluated value itself, not a list; it adds that
            // value to the input only when the caller passed a List<object>.
            if (_listElement == null)
            {
                // We are at the first element of the list.
                var result = _valueElement.Evaluate(context, null);
                // in some special cases this can return a special value as a token that
                // the function name(first argument) is found but the rest of the
                // expression is not given.
                if (result is MemberExpression.DeferredMemberInvocation)
                {
                    var deferredMember = result as MemberExpression.DeferredMemberInvocation;
                    string errmsg;
                    // The message depends on whether the deferred result carries a TargetType;
                    // without one it names the runtime type of Target instead.
                    if (deferredMember.TargetType != null)
                    {
                        errmsg = string.Format( "The expression {0} is incorrect. Member {1} of type {2} is not found. Line# {3}",
                            _valueElement.Expression, deferredMember.MemberName, deferredMember.TargetType.Name,  LineNo);
                    }
                    else
                    {
                        errmsg = string.Format(
                            "The expression {0} is incomplete. Check if member {1} of type {2} should be called as a method. Line# {3}",
                            _valueElement.Expression, deferredMember.MemberName, deferredMember.Target.GetType().FullName,
                            LineNo);
                    }
                    LogUtility.Error(errmsg);
                    throw new ScriptException(errmsg, LineNo, ColumnNo);
                }

                if (input is List<object>)
                {
                    list = input as List<object>;
                    list.Add(result);
                }
                return result;
            }
            // We create an empty list if none is given and pass it to the 1st list element
            // and eventually bubble it up back here.
            if (input is List<object>)
            {
                list = input as List<object>;
            }
            else
            {
                list = new List<object>();
            }
            _listElement.Evaluate(context, list);
            // and the present.. element:
            if (_valueElement != null)
            {
                var element = _valueElement.Evaluate(context, null);
                // The appended values get the same check as the first one, but this message
                // reports the value element's own line and column.
                if (element is MemberExpression.DeferredMemberInvocation)
                {
                    var deferredMember = element as MemberExpression.DeferredMemberInvocation;
                    string errmsg = string.Format(
                        "The expression {0} is incomplete. Check if member {1} of type {2} should be called as a method. Line {3}, column {4}",
                        _valueElement.Expression, deferredMember.MemberName, deferredMember.Target.GetType().FullName,
                        _valueElement.LineNo, _valueElement.ColumnNo);
                    LogUtility.Error(errmsg);
                    throw new ScriptException(errmsg, LineNo, ColumnNo);
                }
                list.Add(element);
            }
            return list;
        }
    }
}
