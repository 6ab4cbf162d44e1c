/*
 * Abstract base for model objects that scripting can reach. The explicit IScriptableObject members
 * forward to protected abstract methods that each subclass supplies. The constructor that takes a
 * parent and name first runs the base setup and then calls the overridable ValidateVariableName.
 */
namespace GALDALOR.Commons.ModelCore
{
    public abstract class ScriptableObject : RelationalObject, IScriptableObject
    {
        protected ScriptableObject()
            : base()
        {
        }

        protected ScriptableObject(ScriptableObject parent, string name)
            : this()
        {
            // A virtual call from a constructor runs the subclass override before that subclass's
            // own constructor body has run. The default override does nothing.
            this.ValidateVariableName(parent, name);
        }

        IJournalService IScriptableObject.GetJournalService()
        {
            return this.GetJournalService();
        }

        IScriptBuilder IScriptableObject.GetScriptBuilder()
        {
            return this.GetScriptBuilder();
        }

        IScriptingService IScriptableObject.GetScriptingService()
        {
            return this.GetScriptingService();
        }

        string IScriptableObject.GetVariableName()
        {
            return this.GetVariableName();
        }

        protected virtual void ValidateVariableName(ScriptableObject parent, string newName)
        {
        }

        protected abstract IJournalService GetJournalService();
        protected abstract IScriptBuilder GetScriptBuilder();
        protected abstract IScriptingService GetScriptingService();
        protected abstract string GetVariableName();
    }
}
