/*
 * Scopes variable access to one object instance. A name resolves first to the instance's public
 * properties and fields through reflection, then to bindings local to this context, then to the
 * outer context. A write goes to a matching property or field, converting the value's type if
 * needed. Failing that, it goes to a declared property of a dynamic type instance, then to an
 * outer variable that already exists, and otherwise becomes a local binding. "this" is bound to
 * the instance and cannot be reassigned.
 */
using System;
using System.Reflection;

using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>
    /// Represents a context of a single JavaScript object instance.
    /// </summary>
    internal class ObjectContext : JavaScriptExecutionContext
    {
        private object _self;
        private Type _selfType;

        /// <summary>
        /// Both arguments are required; a null one is logged and throws ArgumentNullException. An
        /// outer context that supports derivation records this context under the instance, and
        /// "this" is bound last as a local.
        /// </summary>
        internal ObjectContext(object self, IContext baseContext)
        {
            if (self == null)
            {
                LogUtility.Error("ObjectContext cannot have a null instance");
                throw new ArgumentNullException("ObjectContext cannot have a null instance");
            }

            if (baseContext == null)
            {
                LogUtility.Error("ObjectContext cannot have a null base context");
                throw new ArgumentNullException("ObjectContext cannot have a null base context");
            }

            this.OuterContext = baseContext;
            _self = self;
            // The runtime type is cached here, so members come from the actual instance type
            // rather than any declared type.
            _selfType = _self.GetType();

            if (OuterContext is IContextDerivation)
            {
                ((IContextDerivation)OuterContext).RegisterDerivedContext(self, this);
            }

            BindLocal("this", _self);
        }

        /// <summary>
        /// Makes a new context for the same instance and outer context, which starts with only its
        /// own "this" binding.
        /// </summary>
        public override IContext New()
        {
            return new ObjectContext(_self, OuterContext);
        }

        /// <summary>
        /// Builds a context for another instance and registers it with this context under the given
        /// index.
        /// </summary>
        protected override IContext New(object index, object self, IContext outerContext)
        {
            var context = new ObjectContext(self, outerContext);
            RegisterDerivedContext(index, context);
            return context;
        }

        public override void BindVariable(string variableName, object value)
        {
            if (variableName == "this")
            {
                LogUtility.Error("Unable to reassign this in object context");
                throw new ArgumentException("Unable to reassign this in object context");
            }

            // A null value has no type to match against members, so it is assigned without
            // conversion.
            Type valueType = null;
            if (value != null)
            {
                valueType = value.GetType();
            }

            // First, check to see if the variable is already a property in the class
            var isSet = false;
            // Properties are checked before fields: a property without a setter throws rather than
            // falling back to a field of the same name.
            var property = _selfType.GetProperty(variableName);
            if (property != null)
            {
                var setMethod = property.GetSetMethod();
                if (setMethod != null)
                {
                    object convertedValue;
                    // Conversion is tried only when the value is neither exactly the property type
                    // nor assignable to it. For example, a double 3.0 assigned to an int property
                    // goes through Convert.ChangeType and becomes 3. A value that cannot convert
                    // raises ScriptException.
                    if (value != null && !property.PropertyType.Equals(valueType) && !property.PropertyType.GetTypeInfo().IsAssignableFrom(value.GetType().GetTypeInfo()))
                    {
                        try
                        {
                            convertedValue = Convert.ChangeType(value, property.PropertyType);
                        }
                        catch(Exception)
                        {
                            string msg = string.Format("Unable to set property {0} on an instance of type {1}. Cannot convert from type {2} to {3}",
                                variableName, _selfType.Name, value.GetType().FullName, property.PropertyType.FullName);
                            LogUtility.Error(msg);
                            throw new ScriptException(msg);
                        }
                    }
                    else
                    {
                        convertedValue = value;
                    }

                    setMethod.Invoke(_self, new object[] { convertedValue });

                    isSet = true;
                }
                else
                {
                    var msg = string.Format("Unable to set property {0} on type {1}. Property has no setter", variableName, _selfType.Name);
                    LogUtility.Error(msg);
                    throw new ArgumentNullException(msg);
                }
            }
            else
            {
                var field = _selfType.GetField(variableName);
                if (field != null)
                {
                    object convertedValue;
                    // Fields follow the same conversion rule, but a failed Convert.ChangeType here
                    // is not caught, so its exception reaches the caller unwrapped.
                    if (value != null && !field.FieldType.Equals(valueType) && !(field.FieldType.IsAssignableFrom(value.GetType())))
                    {
                        convertedValue = Convert.ChangeType(value, field.FieldType);
                    }
                    else
                    {
                        convertedValue = value;
                    }

                    field.SetValue(_self, convertedValue);

                    isSet = true;
                }
            }

            // This applies only to dynamic instances whose type declares the name; anything else
            // falls through to the outer chain.
            if (!isSet && (_self is IDynamicTypeInstance))
            {
                var dynInstance = _self as IDynamicTypeInstance;

                if (dynInstance.Type != null && dynInstance.Type.HasProperty(variableName))
                {
                    dynInstance.SetProperty(variableName, value);
                    isSet = true;
                }
            }

            // Not set in this context, check the outer to see if it is already defined
            if (!isSet)
            {
                // An outer variable that already exists is updated in place. Only a name undefined
                // further out becomes a binding here, so an assignment never shadows an outer
                // variable.
                if (!OuterContext.SetValueIfDefined(variableName, value))
                {
                    base.BindVariable(variableName, value);
                }
            }
        }

        public override object GetValue(string varName)
        {
            if (varName == "this")
            {
                return _self;
            }

            var isSet = false;
            object value = null;
            var property = _selfType.GetProperty(varName);
            if (property != null)
            {
                var getMethod = property.GetGetMethod();
                if (getMethod != null)
                {
                    value = getMethod.Invoke(_self, new object[] {});
                    isSet = true;
                }
            }
            else
            {
                var field = _selfType.GetField(varName);
                if (field != null)
                {
                    value = field.GetValue(_self);
                    isSet = true;
                }
            }

            if (!isSet)
            {
                // check for a local binding
                if (TryGetValue(varName, out value))
                {
                    return value;
                }

                // A name found nowhere falls through to base.GetValue, which decides what an
                // unknown name yields.
                if (!OuterContext.TryGetValue(varName, out value))
                {
                    return base.GetValue(varName);
                }
            }

            return value;
        }

        /// <summary>
        /// The resolution order is a readable property, otherwise a public field of that name, then
        /// this context's own bindings, then the outer context. Without an outer context, an
        /// unresolved name returns false with a null value.
        /// </summary>
        public override bool TryGetValue(string varName, out object value)
        {
            var isSet = false;
            value = null;
            var property = _selfType.GetProperty(varName);
            if (property != null && property.CanRead)
            {
                var getMethod = property.GetGetMethod();
                if (getMethod != null)
                {
                    value = getMethod.Invoke(_self, new object[] {});
                    isSet = true;
                }
            }
            else
            {
                var field = _selfType.GetField(varName);
                if (field != null)
                {
                    value = field.GetValue(_self);
                    isSet = true;
                }
            }

            if (isSet)
            {
                return true;
            }

            if (base.TryGetValue(varName, out value))
            {
                return true;
            }

            if (OuterContext == null)
            {
                value = null;
                return false;
            }

            return OuterContext.TryGetValue(varName, out value);
        }

        /// <summary>
        /// A property counts only if it has a public getter. Outer variables are checked before
        /// this context's own bindings, but either one makes the name known.
        /// </summary>
        public override bool HasVariable(string varName)
        {
            if (varName == "this")
            {
                return true;
            }

            var has = false;
            var property = _selfType.GetProperty(varName);
            if (property != null)
            {
                var getMethod = property.GetGetMethod();
                if (getMethod != null)
                {
                    has = true;
                }
            }
            else
            {
                var field = _selfType.GetField(varName);
                if (field != null)
                {
                    has = true;
                }
            }

            if (!has)
            {
                has = OuterContext.HasVariable(varName) || base.HasVariable(varName);
            }

            return has;
        }
    }
}
