/*
 * Base for every action type: it holds a generated Id and a typed directive. It also exposes the
 * directive untyped through IExecutionAction, so Commands.Do can set it without knowing T. It
 * prints as the upper-cased type name followed by the directive.
 */
namespace MELVENIX.Sesam.Core.Actions
{
    using System;
    using System.Runtime.Serialization;
    using Directives;

    [DataContract]
    public abstract class ExecutionAction<T> : IExecutionAction<T>, IExecutionAction
        where T : IExecutionDirective
    {
        protected ExecutionAction()
        {
            this.Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Chains to the parameterless constructor so an Id is still generated.
        /// </summary>
        protected ExecutionAction(T directive):this()
        {
            this.Directive = directive;
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public T Directive { get; private set; }

        /// <summary>
        /// Not a DataMember, so DataContract serialization leaves it out.
        /// </summary>
        public ICommandContext CommandContext { get; set; }
        IExecutionDirective IExecutionAction.Directive
        {
            get => Directive;
            // The cast throws InvalidCastException when the assigned directive is not a T.
            set => Directive = (T)value;
        }
        public virtual string GetMoniker()
        {
            return GetType().Name.ToUpper();
        }

        public override string ToString()
            => $"{GetMoniker()} {Directive}";
    }
}
