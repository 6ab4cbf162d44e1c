/*
 * Reads and writes one element of an indexed value in a script. The target comes from the member
 * expression and the indices come from the bracketed argument list, and both are evaluated again
 * on every access. A CLR array is indexed directly after each index is converted to int. Any other
 * object goes through the first public property whose count of index parameters matches the count
 * of indices. A store into an array reports the old and the new value to the context's callbacks,
 * once before the write and once after it.
 */
using System;
using System.Collections;
using System.Linq;
using com.calitha.goldparser;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>An indexed element "a[i]" (or "a[i, j]"), and the type and sizes of "new T[n]".</summary>
    public class ArrayExpression : JavaScriptElement
    {
        public ArrayExpression(Token token) : base(token)
        {
            // Children 0 and 2 of the reduction hold the target and the index list; the token
            // between them is not kept.
            var nt = token as NonterminalToken;
            Member = nt.Tokens[0].UserObject as MemberExpression;
            ArgumentList = nt.Tokens[2].UserObject as ArgumentListElement;
        }

        public MemberExpression Member { get; private set; }
        public ArgumentListElement ArgumentList { get; private set; }

        public override object Evaluate(IContext context, object input)
        {
            var target = Member.Evaluate(context, input);
            var indices = ((ArgumentList)ArgumentList.Evaluate(context, null)).ArgumentValues.ToArray();
            if (target is Array array)
                return array.GetValue(indices.Select(Convert.ToInt32).ToArray());
            return _Indexer(target, indices).GetValue(target, indices);
        }

        public override void Assign(IContext context, object input)
        {
            // Unlike Evaluate, the target here is evaluated with no input.
            var target = Member.Evaluate(context, null);
            var indices = ((ArgumentList)ArgumentList.Evaluate(context, null)).ArgumentValues.ToArray();
            if (target is Array array)
            {
                // Each index goes through Convert.ToInt32, so a double 2.0 from the script
                // addresses element 2. The callbacks still receive the unconverted indices.
                var at = indices.Select(Convert.ToInt32).ToArray();
                var old = array.GetValue(at);
                var callback = context as IContextCallback;
                callback?.BeforeArrayElementAssigned?.Invoke(array, indices, old, input);
                array.SetValue(input, at);
                callback?.OnArrayElementAssigned?.Invoke(array, indices, old, input);
                return;
            }
            _Indexer(target, indices).SetValue(target, input, indices);
        }

        private System.Reflection.PropertyInfo _Indexer(object target, object[] indices)
        {
            // The match is by count only: the first public property with as many index parameters
            // as there are indices is used, whatever their types. A null target finds no property
            // and leads to the error below.
            var indexer = target?.GetType().GetProperties().FirstOrDefault(p => p.GetIndexParameters().Length == indices.Length);
            if (indexer == null)
                throw new ScriptException($"Expression {Member.Expression} can not be indexed. Line {LineNo}, column {ColumnNo}", LineNo, ColumnNo);
            return indexer;
        }
    }
}
