/*
 * Returns the name of the member a lambda such as () => Count reads, and throws for any other
 * body.
 */
using System.Linq.Expressions;

namespace GALDALOR.Commons.ModelCore
{
    public static class ExpressionExtensions
    {
        /// <summary>
        /// The name of the member an expression reads, e.g. "ProductFolderName" for () => ProductFolderName.
        /// </summary>
        public static string GetName<T>(this Expression<Func<T>> memberAccessExpression)
        {
            // When T is object, a value-type member is wrapped in a Convert node, which is
            // unwrapped first.
            var body = memberAccessExpression.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert
                ? convert.Operand
                : memberAccessExpression.Body;
            // Any other body, such as a method call or a constant, throws.
            return body is MemberExpression member
                ? member.Member.Name
                : throw new ArgumentException("The expression does not read a member.", nameof(memberAccessExpression));
        }
    }
}
