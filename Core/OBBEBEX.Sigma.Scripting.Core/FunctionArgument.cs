/*
 * Describes one function parameter by name, by CLR type or type name, and by parameter attributes
 * such as Out or Optional.
 */
using System;
using System.Reflection;

namespace OBBEBEX.Sigma.Scripting.Core
{
    public class FunctionArgument
    {
        public FunctionArgument(string name, Type t)
        {
            Name = name;
            ArgumentType = t;
            // Stores the short type name here, whereas the three-argument Type constructor stores
            // the namespace-qualified FullName.
            TypeName = t.Name;
            Attributes = ParameterAttributes.None;
        }

        public FunctionArgument(string name, Type t, ParameterAttributes attributes)
        {
            Name = name;
            ArgumentType = t;
            TypeName = t.FullName;
            Attributes = attributes;
        }

        // ctor TypeName version is only used with finished ast elements, thus
        // the ArgumentType cannot be supplied
        public FunctionArgument(string name, string typeName, ParameterAttributes attributes)
        {
            // ArgumentType stays null on this path, so only TypeName identifies the type.
            Name = name;
            TypeName = typeName;
            Attributes = attributes;
        }

        public string Name { get; set; }
        public Type ArgumentType { get; set; }
        public string TypeName { get; set; }
        public ParameterAttributes Attributes { get; set; }
    }
}
