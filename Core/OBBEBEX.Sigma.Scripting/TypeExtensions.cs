/*
 * Reflection helpers that look up members, fields, properties, methods and constructors by name.
 * Several lookups take a JavaScript naming option and then compare names through
 * ScriptHelper.CompareMemberNames instead of by exact equality. The method and constructor
 * matchers return the first candidate whose parameter count equals the argument count and whose
 * every parameter accepts its argument through IsAssignableOrConvertibleFrom. That check also lets
 * an int argument match a double parameter and accepts any op_Implicit declared on the parameter
 * type. The private predicate overloads at the end walk up the base chain, and the single-name
 * field, property and method lookups are built on them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using OBBEBEX.Sigma.Scripting.Core;
using OBBEBEX.Sigma.Scripting.JavaScript;
using static OBBEBEX.Sigma.Scripting.JavaScript.MemberExpression;

namespace OBBEBEX.Sigma.Scripting
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Searches the type, then its base chain recursively, then each implemented interface and
        /// the interfaces that interface inherits, and returns the first non-empty member set
        /// found. A by-ref type such as int&amp; is first replaced by its element type, while
        /// arrays keep their own type.
        /// </summary>
        public static MemberInfo[] FindTypeMember(this Type type, string memberName)
        {
            // If type has an element type, therefore is array, pointer or reference, the type should be the element type
            if (type.IsByRef && type.HasElementType && !type.IsArray)
                type = type.GetElementType();

            var baseType = type.GetTypeInfo().BaseType;
            
            // Search the inheritance chain
            var found = type.GetMembers(memberName);
            // The recursion stops at a type with no base type, such as object or an interface.
            if (found.Length == 0 && baseType != null) // if not found and type has a base type
                // Look for the member in base type
                found = FindTypeMember(type.GetTypeInfo().BaseType, memberName);

            // If still not found, search the interfaces
            if (found == null || found.Length == 0)
            {
                // Interfaces are searched only after the whole base chain has come up empty.
                var interfaces = type.GetInterfaces();
                foreach (var implementedInterface in interfaces)
                {
                    found = implementedInterface.GetMembers(memberName);

                    // An interface has no base type, so this recursive call looks at the interface
                    // again and then at the interfaces it inherits.
                    if (found.Length == 0)
                        found = FindTypeMember(implementedInterface, memberName);

                    if (found.Length > 0) // Found. break the foreach loop.
                        break;
                }
            }
            return found;
        }
        /// <summary>
        /// Only instance fields match. The search starts at this type and moves up its base chain,
        /// comparing names exactly unless the JavaScript naming option is set.
        /// </summary>
        public static FieldInfo GetField(this Type type, string fieldName, JavaScript.JavaScriptExpression.ScriptOptions options = null)
        {
            if (options != null && options.AcceptJavaScriptMemberNameConventions)
            {
                Func<FieldInfo, bool> comparison = f => ScriptHelper.CompareMemberNames(f.Name, fieldName) && !f.IsStatic;
                return type.GetField(comparison);
            }
            else
                return type.GetField(f => f.IsStatic == false && f.Name == fieldName);
        }
        /// <summary>
        /// Same as GetField, except that only static fields match.
        /// </summary>
        public static FieldInfo GetStaticField(this Type type, string fieldName, JavaScript.JavaScriptExpression.ScriptOptions options = null)
        {
            if (options != null && options.AcceptJavaScriptMemberNameConventions)
            {
                Func<FieldInfo, bool> comparison = f => ScriptHelper.CompareMemberNames(f.Name, fieldName) && f.IsStatic;
                return type.GetField(comparison);
            }
            return type.GetField(f => f.Name == fieldName && f.IsStatic); 
        }

        /// <summary>
        /// Without the naming option this defers to GetRuntimeProperty. With the option, the first
        /// property of any kind whose name compares equal is returned, searching the nearest type
        /// first.
        /// </summary>
        public static PropertyInfo GetProperty(this Type type, string propertyName, JavaScript.JavaScriptExpression.ScriptOptions options = null)
        {
            if (options != null && options.AcceptJavaScriptMemberNameConventions)
            {
                Func<PropertyInfo, bool> comparison =
                    p => ScriptHelper.CompareMemberNames(p.Name, propertyName);
                return type.GetProperty(comparison);                
            }
            return type.GetRuntimeProperty(propertyName); 
        }

        /// <summary>
        /// A property counts as static only when it has a getter and that getter is static, so a
        /// static property with only a setter is never found.
        /// </summary>
        public static PropertyInfo GetStaticProperty(this Type type, string propertyName,
            JavaScript.JavaScriptExpression.ScriptOptions options = null)
        {
            if (options != null && options.AcceptJavaScriptMemberNameConventions)
            {
                Func<PropertyInfo, bool> comparison = p => ScriptHelper.CompareMemberNames(p.Name, propertyName) && p.GetMethod != null && p.GetMethod.IsStatic;
                return type.GetProperty(comparison);
            }
            return type.GetProperty(p => p.GetMethod != null && p.GetMethod.IsStatic && p.Name == propertyName);            
        }

        /// <summary>
        /// Matches on name alone and ignores parameters, so when a method has overloads the one
        /// returned depends on the order GetRuntimeMethods yields them; ignoreCase compares using
        /// the current culture.
        /// </summary>
        public static MethodInfo GetMethod(this Type type, string methodName, bool ignoreCase = false)
        {
            if (ignoreCase)
                return type.GetMethod(m => m.IsStatic == false && m.IsPublic && string.Equals(methodName, m.Name, StringComparison.CurrentCultureIgnoreCase));
            return type.GetMethod(m => m.IsStatic == false && m.IsPublic && methodName == m.Name);
        }

        /// <summary>
        /// The first same-named public instance method whose parameter count equals argTypes.Length
        /// wins, in GetMethods order, even if a closer overload exists later. With ExactBinding
        /// each argument type must equal its parameter type. Without it, an argument list of (int)
        /// can match Foo(double). Returns null when no method fits.
        /// </summary>
        public static MethodInfo GetMethod(this Type type, string methodName, Type[] argTypes, ArgumentBindingFlags flags = ArgumentBindingFlags.None, bool ignoreCase = false)
        {
            var methods = ignoreCase
                ? type.GetMethods().Where(m =>
                    m.IsStatic == false && m.IsPublic && string.Equals(methodName, m.Name, StringComparison.CurrentCultureIgnoreCase))
                : type.GetMethods().Where(m =>
                    m.IsStatic == false && m.IsPublic && m.Name == methodName);
            foreach (var method in methods)
            {
                var paramTypes = method.GetParameters().Select(p => p.ParameterType).ToArray();
                
                if(argTypes.Length == paramTypes.Length)
                    if ((flags & ArgumentBindingFlags.ExactBinding) == ArgumentBindingFlags.ExactBinding 
                        ? !argTypes.Where((t, i) => t != paramTypes[i]).Any() 
                        : !argTypes.Where((t, i) => !paramTypes[i].IsAssignableOrConvertibleFrom(t)).Any())
                            return method;                
            }
            return null;
        }

        /// <summary>
        /// Uses the same non-exact matching as GetMethod, but over public static methods and
        /// without an exact-binding option.
        /// </summary>
        public static MethodInfo GetStaticMethod(this Type type, string methodName, Type[] argTypes, bool ignoreCase = false)
        {
            var methods = ignoreCase
                ? type.GetMethods().Where(m =>
                    m.IsStatic && m.IsPublic && String.Equals(methodName, m.Name, StringComparison.CurrentCultureIgnoreCase))
                : type.GetMethods().Where(m =>
                    m.IsStatic && m.IsPublic && m.Name == methodName);

            foreach (var method in methods)
            {                
                var paramTypes = method.GetParameters().Select(p => p.ParameterType).ToArray();

                if (argTypes.Length == paramTypes.Length)
                    if (!argTypes.Where((t, i) => !paramTypes[i].IsAssignableOrConvertibleFrom(t)).Any())                        
                        if(method.IsStatic)
                            return method;                                    
            }
            return null;
        }

        public static Type[] GetInterfaces(this Type type)
        {
            return type.GetTypeInfo().ImplementedInterfaces.ToArray();
        }

        public static MethodInfo GetStaticMethod(this Type type, string methodName, bool ignoreCase = false)
        {
            if (ignoreCase)
                return type.GetMethod(m => m.IsStatic && m.IsPublic && string.Equals(methodName, m.Name, StringComparison.CurrentCultureIgnoreCase));
            return type.GetMethod(m => m.IsStatic && m.IsPublic && m.Name == methodName);
        }

        public static IEnumerable<ConstructorInfo> GetConstructors(this Type type)
        {
            return type.GetTypeInfo().DeclaredConstructors.Where(c => c.IsPublic);
        }

        /// <summary>
        /// Returns the first public declared constructor that fits the argument types, or null if
        /// none does; an empty argTypes matches a parameterless constructor.
        /// </summary>
        public static ConstructorInfo GetConstructor(this Type type, Type[] argTypes)
        {
            foreach (var c in type.GetConstructors())
            {
                var paramTypes = c.GetParameters().Select(p => p.ParameterType).ToArray();
                if (argTypes.Length == paramTypes.Length)
                {
                    var invalid = argTypes.Where((t, i) => !paramTypes[i].IsAssignableOrConvertibleFrom(t));
                    if(!invalid.Any())
                        return c;
                }
            }
            return null;
        }

        public static IEnumerable<MethodInfo> GetMethods(this Type type)
        {
            return type.GetRuntimeMethods();
        }

        /// <summary>
        /// Adds one widening on top of reflection: a double target accepts an int source. Other
        /// numeric widenings, such as long to double, still return false.
        /// </summary>
        public static bool IsAssignableFrom(this Type thisType, Type thatType)
        {
            return thisType.GetTypeInfo().IsAssignableFrom(thatType.GetTypeInfo()) || 
                   (thisType == typeof(double) && thatType == typeof(int));
        }

        public static bool IsValueType(this Type type)
        {
            return type.GetTypeInfo().IsValueType;
        }

        /// <summary>
        /// With a predicate, this gathers the properties, then the methods, then the fields that
        /// satisfy it, and memberName plays no part. Without a predicate, it calls itself with an
        /// exact-name predicate.
        /// </summary>
        public static MemberInfo[] GetMembers(this Type type, string memberName, Func<MemberInfo, bool> comparison = null)
        {
            if (comparison != null)
            {
                var props = type.GetRuntimeProperties().Where(comparison).ToArray();
                var methods = type.GetRuntimeMethods().Where(comparison).ToArray();
                var fields = type.GetRuntimeFields().Where(comparison).ToArray();
                return new IEnumerable<MemberInfo>[] { props, methods, fields }.SelectMany(m => m).ToArray();
            }
            return type.GetMembers(memberName, m => m.Name == memberName); 
        }

        internal static bool IsAssignableOrConvertibleFrom(this Type destinationType, Type sourceType)
        {
            // Called by class name so that this version, with its int-to-double rule, is the one
            // applied.
            if (TypeExtensions.IsAssignableFrom(destinationType, sourceType))
                return true;
            // Only an op_Implicit declared on the destination type and taking exactly the source
            // type is considered here.
            if (destinationType.GetRuntimeMethod("op_Implicit", new[] { sourceType }) != null)
                return true;
            return false;
        }

        /// <summary>
        /// Walks from the type up through each base type and returns the first property that
        /// matches, so a member on a more derived type wins over a same-named member on a base
        /// type.
        /// </summary>
        private static PropertyInfo GetProperty(this Type type, Func<PropertyInfo, bool> comparison)
        {
            while (type != null)
            {
                var member = type.GetRuntimeProperties().FirstOrDefault(comparison);
                if (member != null)
                    return member;
                type = type.GetTypeInfo().BaseType;
            }
            return null;
        }

        /// <summary>
        /// Same base-chain walk as the property version, applied to methods.
        /// </summary>
        private static MethodInfo GetMethod(this Type type, Func<MethodInfo, bool> comparison)
        {
            while (type != null)
            {
                var member = type.GetRuntimeMethods().FirstOrDefault(comparison);
                if (member != null)
                    return member;
                type = type.GetTypeInfo().BaseType;
            }
            return null;
        }

        /// <summary>
        /// Same base-chain walk as the property version, applied to fields.
        /// </summary>
        private static FieldInfo GetField(this Type type, Func<FieldInfo, bool> comparison)
        {
            while (type != null)
            {
                var member = type.GetRuntimeFields().FirstOrDefault(comparison); 
                if (member != null)
                        return member;
                type = type.GetTypeInfo().BaseType;
            }
            return null;
        }

    }
}
