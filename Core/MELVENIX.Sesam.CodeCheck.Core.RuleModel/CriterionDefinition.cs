/*
 * Provides the common base for criteria: an identifier, descriptive texts, a table of declared
 * variables and a list of other criteria it uses. Subclasses declare variables with DefineVariable
 * or DefineObject and pull in sub-criteria with Use. GetVariableDefinition then resolves a name
 * against the criterion's own table and those sub-criteria. Helpers such as Ok, Warn and Error
 * build the CriterionResult a concrete Check returns, and the extension class lists each variable
 * together with the criterion that declares it.
 */
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    public abstract class CriterionDefinition : ICriterionDefinition
    {
        protected CriterionDefinition() : base()
        {
            // The identifier is the runtime class name, so two criterion classes with the same
            // name in different namespaces get the same Id.
            Id = GetType().Name;
            usedCriteria = new List<ICriterionDefinition>();
            variables = new Dictionary<string, VariableDefinition>();
        }

        public string Id { get; }
        public string Description { get; protected set; }
        public string Reference { get; protected set; }

        /// <summary>
        /// The entity in the MELVENIX Rules for Classification where the criterion definition is found.
        /// </summary>
        public string EntityReference { get; protected set; }

        public IEnumerable<ICriterionDefinition> UsedCriteria => usedCriteria;

        public IEnumerable<VariableDefinition> VariableDefinitions => variables.Values;

        public VariableDefinition GetVariableDefinition(string name)
        {
            if (HasVariable(name))
            {
                return variables[name];
            }

            // Own variables win over used criteria; among used criteria the first one added by Use
            // that reports the name is asked, and null comes back when none has it.
            foreach (var criterion in usedCriteria)
            {
                if (criterion.HasVariable(name))
                {
                    return criterion.GetVariableDefinition(name);
                }
            }
            return null;
        }

        public bool HasVariable(string name) => variables.ContainsKey(name);

        protected ScalarVariableDefinition DefineVariable(string name, string unit = null, string description = null)
        {
            var value = new ScalarVariableDefinition(name, description, unit);
            // Scalar and object variables share one dictionary, so defining a name a second time
            // replaces the earlier definition of either kind.
            variables[name] = value;
            return value;
        }

        /// <summary>
        /// When no name is given, the key is the type's name, which matches the parameterless
        /// TryGetObject in the evaluation contexts.
        /// </summary>
        protected VariableDefinition DefineObject<T>(string name = null, string description = null)
        {
            string objName = name ?? typeof(T).Name;
            var value = new VariableDefinition(objName, description, typeof(T));
            variables[objName] = value;
            return value;
        }



        protected T Use<T>() where T : ICriterionDefinition, new()
        {
            T c = new T();
            // A new instance is added on each call; calling Use twice with the same T lists two
            // sub-criteria.
            usedCriteria.Add(c);
            return c;
        }

        protected CriterionResult UsageFactor(double u)
        {
            return new CriterionResult(this, new Utilization(u, this, null)); //for now, use criterion for utility ref, may differ within criterion
        }

        protected CriterionResult ValueLimit(double value, double limit)
        {
            return new CriterionResult(this, new Utilization(value, limit, this, null)); //for now, use criterion for utility ref, may differ within criterion
        }

        protected CriterionResult Ok(double usageFactor)
        {
            return UsageFactor(usageFactor);
        }
        protected CriterionResult Ok(double value, double limit)
        {
            return ValueLimit(value, limit);
        }
        protected CriterionResult Warn(double usageFactor, string message)
        {
            var result = UsageFactor(usageFactor);
            // Warn builds the same result as Ok and then overrides its status and message.
            result.ResultStatus = ResultStatus.Warning;
            result.Message = message;
            return result;
        }
        protected CriterionResult Warn(double value, double limit, string message)
        {
            var result = ValueLimit(value, limit);
            result.ResultStatus = ResultStatus.Warning;
            result.Message = message;
            return result;
        }
        protected CriterionResult Error(string message)
        {
            return new CriterionResult(this, ResultStatus.Error, message);
        }

        private readonly List<ICriterionDefinition> usedCriteria;
        private readonly Dictionary<string, VariableDefinition> variables;
    }

    public static class CriterionDefinitionExtensions
    {
        public static IEnumerable<(ICriterionDefinition criterion, VariableDefinition variable)> 
            GetVariableDefinitions(this ICriterionDefinition criterion)
        {
            List<(ICriterionDefinition criterion, VariableDefinition variable)> result = 
                criterion.VariableDefinitions.Select(v => (criterion, v)).ToList();

            // Only one level is walked: variables of criteria used by a sub-criterion are not
            // included, and a name declared in several places appears once per declaration.
            foreach (var subCriterion in criterion.UsedCriteria)
            {
                var typedUsedCriteria = subCriterion.VariableDefinitions.Select(v => (subCriterion, v));
                result.AddRange(typedUsedCriteria);
            }
            return result;
        }
    }
}
