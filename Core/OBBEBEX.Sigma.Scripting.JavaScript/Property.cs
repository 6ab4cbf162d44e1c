/*
 * Describes script class properties by name, type name and visibility, and keeps them in a
 * collection keyed by name. A property declared from a type name resolves its Type through the
 * scope on first read and caches the result.
 */
using System;
using System.Collections.Generic;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    public class PropertyCollection : System.Collections.ObjectModel.KeyedCollection<string, Property>
    {
        protected override string GetKeyForItem(Property item)
        {
            return item.Name;
        }

        /// <summary>
        /// Adds to and returns the same collection, so p += x changes p itself.
        /// </summary>
        public static PropertyCollection operator +(PropertyCollection c, Property p)
        {
            c.Add(p);
            return c;
        }

        public bool ContainsKey(string propertyName)
        {
            if (Dictionary == null)
            {
                return false;
            }
            return Dictionary.ContainsKey(propertyName);
        }
    }

    public class Property
    {
        public string Name { get; private set; }

        private IScope _scope;
        private Type _type;
        public Type Type
        {
            // The scope is consulted only while the type is still null. The Type-based constructor
            // sets the type up front, so it needs no scope.
            get { return _type == null ? (_type = Core.Scope.TryBindType(_scope, TypeName)) : _type; }
        }

        public string TypeName { get; private set; }

        public bool IsPublic { get; set; }

        public Property(IScope scope, string typeName, string name)
        {
            this._scope = scope;
            this.Name = name;
            this.TypeName = typeName;
        }

        public Property(Type t, string name)
        {
            this.Name = name;
            this._type = t;
            this.TypeName = t.FullName;
        }
    }
}
