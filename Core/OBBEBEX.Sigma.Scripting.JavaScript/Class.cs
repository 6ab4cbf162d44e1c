using System;
using System.Reflection;
using OBBEBEX.Sigma.Scripting.Core;
namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>
    /// Small class object model builder
    /// </summary>
    public class Class : IDynamicType, IDynamicObject
    {
        /// <summary>
        /// Scope fields stay null until set from outside; OuterScope has an internal setter and
        /// ClassScope has no setter here.
        /// </summary>
        private IScope _outerScope;
        private Scope _classScope;
        private Type _type;
        private Type _baseType;
        private Class _baseClass;
        private MethodCollection _methods;
        private PropertyCollection _properties;
        /// <summary>
        /// Starts true, so a freshly built Class counts as needing its type made even before any
        /// member is added.
        /// </summary>
        private bool _isDirty = true;

        public Class()
        {
            _methods = new MethodCollection();
            _properties = new PropertyCollection();
            _baseType = null;
            _baseClass = null;
        }

        /// <summary>
        /// Class builder constructor taking className as the main argument.
        /// The Namespace of the class will be empty.
        /// </summary>
        /// <param name="className"></param>
        public Class(string className): this("", className)
        {
        }

        /// <summary>
        /// Class builder constructor taking Namespace and className
        /// arguments. Created class is not able to inherit from another
        /// class.
        /// </summary>
        /// <param name="nameSpace">Namespace of the class</param>
        /// <param name="className">Class name</param>
        public Class(string nameSpace, string className): this()
        {
            Namespace = nameSpace;
            Name = className;
            IsPublic = false;
        }

        /// <summary>
        /// Class builder constructor taking Namespace, className and
        /// baseClass arguments.
        /// </summary>
        /// <param name="NameSpace">Namespace of the class</param>
        /// <param name="className">Class name</param>
        /// <param name="baseClass">Base type of the created type</param>
        public Class(string nameSpace, string className, Type baseClass) : this(nameSpace, className)
        {
            _baseType = baseClass;
        }

        /// <summary>
        /// Class builder constructor taking className and
        /// baseClass arguments.
        /// </summary>
        /// <param name="name">Class name</param>
        /// <param name="baseClass">Base type of the created type</param>
        public Class(string className, Type baseClass):this("", className, baseClass)
        {
        }

        /// <summary>
        /// Class builder constructor taking Namespace, className and
        /// baseClass arguments.
        /// </summary>
        /// <param name="NameSpace">Namespace of the class</param>
        /// <param name="className">Class name</param>
        /// <param name="baseClass">Base Class of the created class</param>
        public Class(string nameSpace, string className, Class baseClass) : this(nameSpace, className)
        {
            _baseClass = baseClass;
        }

        /// <summary>
        /// Class builder constructor taking className and baseClass arguments.
        /// The Namespace of the created type is empty.
        /// </summary>
        /// <param name="className">Class name</param>
        /// <param name="baseClass">Base Class of the created class</param>
        public Class(string className, Class baseClass):this("", className, baseClass)
        {
        }

        /// <summary>
        /// Used to mark the Class object when a property or method is added.
        /// that the underlying type has to be remade.
        /// </summary>
        public bool IsDirty { get { return _isDirty; } }

        /// <summary>
        /// True if the generated type will be public
        /// </summary>
        public bool IsPublic { get; set; }

        /// <summary>
        /// The base type of the created class. Read-only property.
        /// </summary>
        public Type BaseClass
        {
            get { return _baseType; }
        }

        /// <summary>
        /// Any call to BindType throws; callers cannot rely on it to produce a type yet.
        /// </summary>
        public void BindType()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Gets the scope of the Class
        /// </summary>
        public IScope ClassScope
        {
            get { return _classScope; }
        }

        /// <summary>
        /// Gets the Outer scope of the class.
        /// </summary>
        public IScope OuterScope
        {
            get { return _outerScope; }
            // Internal setter, so only code in this assembly can attach the enclosing scope.
            internal set { _outerScope = value; }
        }

        /// <summary>
        /// Class properties collection.
        /// </summary>
        public PropertyCollection Properties { get { return _properties; } set { _properties = value; } }

        /// <summary>
        /// Class methods collection.
        /// </summary>
        public MethodCollection Methods { get { return _methods; } set { _methods = value; } }

        /// <summary>
        /// Name of the class
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Always returns null; callers must null-check before using the type system.
        /// </summary>
        public ITypeSystem TypeSystem
        {
            get { return null; }
        }

        public object CreateInstance(object[] constructorArgs)
        {
            throw new NotImplementedException("Class.CreateInstance not implemented");
        }

        /// <summary>
        /// Namespace of the class
        /// </summary>
        public string Namespace { get; private set; }

        /// <summary>
        /// Namespace followed by the type name.
        /// </summary>
        public string FullName
        {
            get
            {
                // With a null or empty Namespace the full name is just Name, e.g. "" and "Beam"
                // give "Beam", "Geo" and "Beam" give "Geo.Beam".
                if (string.IsNullOrEmpty(Namespace)) return Name;
                return Namespace + "." + Name;
            }
        }

        /// <summary>
        /// Optional: Assembly where the type was defined.
        /// </summary>
        public Assembly Assembly { get; set; }

        /// <summary>
        /// Add overloads forward to AddMember, so both paths apply the same name and duplicate
        /// checks.
        /// </summary>
        public Class Add(Property property)
        {
            return AddMember(property);
        }
        public Class Add(Method method)
        {
            return AddMember(method);
        }
        public Class AddMember(Property property)
        {
            // A null Property argument throws NullReferenceException here, before any logging,
            // since Name is read directly.
            if (string.IsNullOrEmpty(property.Name))
            {
                string Errmsg = "Unable to add nameless property to Class " + Name;
                LogUtility.Error(Errmsg);
                throw new Exception(Errmsg);
            }
            // Names must be unique per class; a second property with the same name is logged and
            // rejected rather than replacing the first.
            if (_properties.ContainsKey(property.Name))
            {
                string Errmsg = string.Format("ERROR: Property {0} already defined in class {1}. Unable to add property",
                    property.Name, Name);
                LogUtility.Error(Errmsg);
                throw new Exception(Errmsg);
            }
            // The property is stored before _Touch runs, so it stays in the collection even when
            // _Touch throws.
            _properties.Add(property);
            // _Touch sets the dirty flag and then throws NotImplementedException, so AddMember
            // never reaches the return and the fluent chain breaks on the first add.
            _Touch();
            return this;
        }

        public Class AddMember(Method method)
        {
            if (string.IsNullOrEmpty(method.Name))
            {
                string Errmsg = "Unable to add nameless method to Class " + Name;
                LogUtility.Error(Errmsg);
                throw new Exception(Errmsg);
            }
            // Only one overloaded method
            if (_methods.ContainsKey(method.Name))
            {
                string Errmsg = string.Format("ERROR: Method {0} already defined in class {1}. Unable to add method",
                    method.Name, Name);
                LogUtility.Error(Errmsg);
                throw new Exception(Errmsg);
            }
            // Ordering matters: the method is added and given its owning Class before _Touch
            // throws, so both changes survive the exception.
            _methods.Add(method);
            method.Class = this;
            _Touch();
            return this;
        }

        public bool TypeIsMade
        {
            // True only when a type exists and no member was added since; with _type never
            // assigned here this is always false.
            get { return _type != null && !_isDirty; }
        }

        /// <summary>
        /// Reading Type always throws; use TypeIsMade to test for a type without triggering the
        /// exception.
        /// </summary>
        public Type Type
        {
            get { throw new NotImplementedException(); }
        }

        public static Property Property(Type t, string name)
        {
            return new Property(t, name);
        }
        public static Method Method(Type type, string name, IFunctionExpression functionExpression)
        {
            return new Method(type, name, functionExpression);
        }

        public static Method Method(string name, IFunctionExpression functionExpression)
        {
            return new Method(name, functionExpression);
        }

        #region IDynamicObject Members

        public object GetProperty(string propertyName)
        {
            throw new NotImplementedException();
        }

        public void SetProperty(string propertyName, object value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Looks up only this class's own properties; members of a base Class or base Type are not
        /// searched.
        /// </summary>
        public bool HasProperty(string propertyName)
        {
            return _properties.ContainsKey(propertyName);
        }

        public bool HasMethod(string methodName)
        {
            return _methods.ContainsKey(methodName);

        }

        public object InvokeMethod(string methodName, object[] arguments)
        {
            throw new NotImplementedException();
        }

        #endregion

        private void _Touch()
        {
            _isDirty = true;
            throw new NotImplementedException();
        }

        private void _Untouch()
        {
            // Clears the dirty flag; nothing shown calls it, so IsDirty stays true once set.
            _isDirty = false;
        }
    }
}
