/*
 * Turns lambda expressions into member names or property metadata, so callers can name methods and
 * properties without string literals. Each public overload hands the lambda body to the private
 * GetName, which reads the name from a method call, a member access, or a conversion wrapped
 * around a member access, and returns an empty string for any other shape. GetPropertyInfo accepts
 * only a direct member access and yields null otherwise, including when the member is a field. The
 * Equals extension compares a string with the name GetName extracts.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;


namespace GALDALOR.Commons.ModelCore
{
    public static class ExpressionUtilities
    {
        public static string GetName<T>(Expression<Action<T>> methodExpression)
        {
            return GetName(methodExpression.Body);
        }

        public static string GetName(Expression<Action> methodExpression)
        {
            return GetName(methodExpression.Body);
        }

        public static string GetName<T>(Expression<Func<T>> memberAccessExpression)
        {
            return GetName(memberAccessExpression.Body);
        }

        public static string GetName<T1, T2>(Expression<Func<T1, T2>> memberAccessExpression)
        {
            return GetName(memberAccessExpression.Body);
        }

        public static PropertyInfo GetPropertyInfo<T1, T2>(Expression<Func<T1, T2>> memberAccessExpression)
        {
            Expression body = memberAccessExpression.Body;
            if (memberAccessExpression.Body.NodeType == ExpressionType.MemberAccess)
            {
                return ((MemberExpression)body).Member as PropertyInfo;
            }

            return null;

        }

        public static bool Equals<T1, T2>(this string input, Expression<Func<T1, T2>> memberAccessExpression)
        {
            return string.Equals(input, GetName(memberAccessExpression));
        }

        private static string GetName(Expression expression)
        {
            switch (expression.NodeType)
            {
                case ExpressionType.Call:
                    var methodCallExpr = (MethodCallExpression)expression;
                    return methodCallExpr.Method.Name;
                // A Convert node wraps the member when the lambda boxes a value-type member to
                // object; the name comes from its operand.
                case ExpressionType.Convert:
                    var unaryExpr = (UnaryExpression)expression;
                    var memberExpr = unaryExpr.Operand as MemberExpression;
                    if (memberExpr != null)
                    {
                        return memberExpr.Member.Name;
                    }

                    // A conversion of anything other than a member access falls through to the
                    // empty result.
                    break;
                case ExpressionType.MemberAccess:
                    var memberAccessExpr = (MemberExpression)expression;
                    return memberAccessExpr.Member.Name;
            }

            return string.Empty;
        }
    }
}
