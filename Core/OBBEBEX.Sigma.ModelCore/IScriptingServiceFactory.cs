namespace OBBEBEX.Sigma.ModelCore
{
    using GALDALOR.Commons.ModelCore;

    /// <summary>
    /// Interface of a class that can create an <see cref="IScriptingService"/>.
    /// </summary>
    public interface IScriptingServiceFactory
    {
        /// <summary>
        /// Each call is expected to return a service ready for use.
        /// </summary>
        IScriptingService Create();
    }
}
