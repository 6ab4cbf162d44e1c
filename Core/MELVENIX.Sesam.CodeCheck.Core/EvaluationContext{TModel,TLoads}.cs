/*
 * Holds the values recorded while a criterion is evaluated against a model and a set of loads. The
 * struct keeps its own scalar and object dictionaries and wraps a model-level
 * EvaluationContext<TModel>. Writes go only to its own dictionaries, while reads check them first
 * and then fall back to the model context. Because the model context is a struct holding
 * dictionary references, every load context built from the same model context sees the same
 * model-level records.
 */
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
    public readonly struct EvaluationContext<TModel, TLoads> : ICloneable
    {
        private readonly Dictionary<string, double> scalarVariableValues;
        private readonly Dictionary<string, object> objectVariableValues;

        public EvaluationContext(TModel modelData, TLoads idealizedLoads) : this()
        {
            scalarVariableValues = new Dictionary<string, double>();
            objectVariableValues = new Dictionary<string, object>();
            this.ModelContext = new EvaluationContext<TModel>(modelData);
            this.Loads = idealizedLoads;
        }

        /// <summary>
        /// Passing an existing model context shares its dictionaries, so values recorded on it
        /// before or after are visible here; the other constructor starts with an empty one.
        /// </summary>
        public EvaluationContext(EvaluationContext<TModel> modelContext, TLoads idealizedLoads) : this()
        {
            scalarVariableValues = new Dictionary<string, double>();
            objectVariableValues = new Dictionary<string, object>();
            this.ModelContext = modelContext;
            this.Loads = idealizedLoads;
        }

        public EvaluationContext<TModel> ModelContext { get; }
        public TModel Model => ModelContext.Model;

        public TLoads Loads { get; }

        public void RecordVariableValue(RuleModel.ScalarVariableDefinition variableDefinition, double variableValue)
        {
            scalarVariableValues[variableDefinition.VariableName] = variableValue;
        }

        public void RecordVariableValue(VariableDefinition variableDefinition, object variableValue)
        {
            // The runtime type must be assignable to the declared type, so a subclass of
            // VariableType is accepted; a mismatch throws before anything is stored.
            if (variableDefinition.VariableType.IsAssignableFrom(variableValue.GetType()))
            {
                objectVariableValues[variableDefinition.VariableName] = variableValue;
            }
            else
            {
                throw new ArgumentException($"Variable {variableDefinition.VariableName} must be of type {variableDefinition.VariableType.Name}." +
                    $" Values of type {variableValue.GetType().Name} cannot be assigned to this variable.");
            }
        }

        public bool HasVariableRecord(string variableName)
        {
            // Objects are looked up locally but not in the model context, so an object recorded
            // only at model level gives false here.
            return scalarVariableValues.ContainsKey(variableName) || ModelContext.HasVariableRecord(variableName) || objectVariableValues.ContainsKey(variableName);
        }

        public bool TryGetVariableValue(VariableDefinition variable, out double value)
        {
            // Local values shadow model ones: if both hold "x", with 2 here and 5 in the model
            // context, the result is 2.
            if (!scalarVariableValues.TryGetValue(variable.VariableName, out value))
            {
                return ModelContext.TryGetVariableValue(variable.VariableName, out value);
            }
            return true;
        }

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

        public bool TryGetObject<T>(VariableDefinition variable, out T value)
        {
            if (!TryGetObject(variable.VariableName, out object v))
            {
                value = default;
                return false;
            }
            else if (variable.VariableType.IsAssignableFrom(v.GetType()) && v is T)
            {
                value = (T)v;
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
            if (!scalarVariableValues.TryGetValue(variableName, out value))
            {
                return ModelContext.TryGetVariableValue(variableName, out value);
            }
            return true;
        }

        public bool TryGetObject(string variableName, out object value)
        {
            // Falls back to the model context only when the name is missing locally.
            if (!objectVariableValues.TryGetValue(variableName, out value))
            {
                return ModelContext.TryGetObject(variableName, out value);
            }
            return true;
        }

        public bool TryGetObject<T>(string variableName, out T value)
        {
            if (!TryGetObject(variableName, out var v))
            {
                value = default;
                return false;
            }
            else if (v is T t)
            {
                value = t;
                return true;
            }
            else
            {
                // A local value of the wrong type does not end the search: the model context is
                // tried under the same name, so a model object of type T can still be returned.
                return ModelContext.TryGetObject(variableName, out value);
            }
        }


        public bool TryGetObject<T>(out T value)
        {
            // The key is the type's simple name, the default that DefineObject gives when called
            // without a name.
            return TryGetObject(typeof(T).Name, out value);
        }

        /// <summary>
        /// MemberwiseClone boxes a shallow copy, so the clone shares both dictionaries and the
        /// model context with the original.
        /// </summary>
        public object Clone() => this.MemberwiseClone();
    }
}
