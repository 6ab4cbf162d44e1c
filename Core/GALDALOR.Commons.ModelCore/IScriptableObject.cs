namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// Defines an IScriptableObject
    /// An IScriptableObject is an object that defines various operations
    /// (methods and properties) that facilitates transforming into a script.
    /// </summary>
    public interface IScriptableObject
    {
        /// <summary>
        /// Get the unique name of this instance of IScriptableObject. 
        /// For globals (IScriptingService.GlobalObject), this should return 
        /// their type name.
        /// </summary>
        string GetVariableName();

        /// <summary>
        /// Identifies the current ScriptingService. For extensibility, the ScriptingService could
        /// instead provide the implementation of the Script Building to a specific script builder.
        /// Some scripting service may need to have access to the ongoing builder for example to parse
        /// after adding new types into the IScriptBuilder implementation.
        /// </summary>
        IScriptingService GetScriptingService();

        /// <summary>
        /// Identifies the current ScriptBuilder.
        /// </summary>
        IScriptBuilder GetScriptBuilder();

        /// <summary>
        /// Identifies the current jorunal service.
        /// </summary>
        IJournalService GetJournalService();
    }
}
