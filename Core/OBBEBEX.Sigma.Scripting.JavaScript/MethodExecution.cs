using System;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    public partial class Method
    {
        /// <summary>Hook for methods whose type is made later; a scripted method keeps its own.</summary>
        public virtual void InitializeType(Type type)
        {
        }

        /// <summary>Runs the method's function with the target object as "this".</summary>
        private object ExecuteInstanceMethod(object self, params object[] arguments)
        {
            var context = new JavaScriptExecutionContext().New(self);
            return _expression.Evaluate(arguments, context);
        }
    }
}
