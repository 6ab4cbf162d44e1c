using System;
using System.Collections.Generic;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.CodeCheck.Core
{

    /// <summary>
    /// Variables represent input from a rule engine database, which have been retrieved and are used in the evaluation.
    /// Use a variable context object to record variable values during evaluation of a rule.
    /// The rule can then report the values that was used after ther evaluation.
    /// </summary>
    public readonly struct EvaluationContext<TModel>
    {
        /// <summary>
        /// Scalars and objects are kept in separate maps, so the same name can hold both a double
        /// and an object without clashing.
        /// </summary>
        private readonly Dictionary<string, double> scalarVariableValues;
        private readonly Dictionary<string, object> objects;

        /// <summary>
        /// Chaining to this() zero-initialises the struct before the maps are assigned; a
        /// default-constructed instance has null maps and throws on any record or lookup.
        /// </summary>
        public EvaluationContext(TModel modelData) : this()
        {
            scalarVariableValues = new Dictionary<string, double>();
            objects = new Dictionary<string, object>();
            this.Model = modelData;
        }
        /// <summary>
        /// Modeling data in the rule engine database
        /// </summary>
        public TModel Model { get; }

        /// <summary>
        /// A later record under the same name overwrites the earlier value instead of throwing.
        /// </summary>
        public void RecordVariableValue(RuleModel.ScalarVariableDefinition variableDefinition, double variableValue)
        {
            scalarVariableValues[variableDefinition.VariableName] = variableValue;
        }

        /// <summary>
        /// The runtime type of the value must be assignable to the declared variable type, so a
        /// derived type is accepted. A null value throws at GetType before that check.
        /// </summary>
        public void RecordObject(VariableDefinition variableDefinition, object variableValue)
        {
            if (variableDefinition.VariableType.IsAssignableFrom(variableValue.GetType()))
            {
                objects[variableDefinition.VariableName] = variableValue;
            }
            else
            {
                throw new ArgumentException($"Variable {variableDefinition.VariableName} must be of type {variableDefinition.VariableType.Name}." +
                    $" Values of type {variableValue.GetType().Name} cannot be assigned to this variable.");
            }
        }

        public bool HasVariableRecord(string variableName)
        {
            return scalarVariableValues.ContainsKey(variableName);
        }

        public bool HasObject(string objectName)
        {
            return objects.ContainsKey(objectName);
        }

        public bool TryGetVariableValue(RuleModel.ScalarVariableDefinition variable, out double value)
        {
            return this.TryGetVariableValue(variable.VariableName, out value);
        }

        /// <summary>
        /// Returns false, not an exception, when the stored object no longer fits the definition's
        /// type.
        /// </summary>
        public bool TryGetObject(VariableDefinition variable, out object value)
        {
            if (!TryGetObject(variable.VariableName, out var v))
            {
                value = null;
                return false;
            }
            else if (variable.VariableType.IsAssignableFrom(v.GetType()))
            {
                value = v;
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }

        /// <summary>
        /// The stored value must fit the declared type and be a T; T may also be a base type or an
        /// interface of the declared type.
        /// </summary>
        public bool TryGetObject<T>(VariableDefinition variable, out T value)
        {
            if (!TryGetObject(variable.VariableName, out object v))
            {
                value = default;
                return false;
            }
            else if (variable.VariableType.IsAssignableFrom(v.GetType()) && v is T t)
            {
                value = t;
                return true;
            }
            else
            {
                value = default;
                return false;
            }
        }

        public bool TryGetVariableValue(string variableName, out double value)
        {
            return scalarVariableValues.TryGetValue(variableName, out value);
        }

        public bool TryGetObject(string objectName, out object value)
        {
            return objects.TryGetValue(objectName, out value);
        }

        /// <summary>
        /// Unlike the definition overloads, this checks only that the stored value is a T; the
        /// declared variable type plays no part.
        /// </summary>
        public bool TryGetObject<T>(string objectName, out T value)
        {
            if (objects.TryGetValue(objectName, out object v) && v is T t)
            {
                value = t;
                return true;
            }
            else
            {
                value = default;
                return false;
            }
        }

        /// <summary>
        /// The type's name is the default name that DefineObject gives to an object when it is
        /// given no name.
        /// </summary>
        public bool TryGetObject<T>(out T value)
        {
            return TryGetObject(typeof(T).Name, out value);
        }
    }
}
