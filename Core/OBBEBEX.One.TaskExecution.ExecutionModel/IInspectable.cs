using System;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies the inspection of the tree
    /// </summary>
    /// <typeparam name="T">Class type</typeparam>
    public interface IInspectable<T>
    {
        /// <summary>
        /// Inspect the tree under requested predicate
        /// </summary>
        /// <param name="inspector">Inspecting predicate</param>
        /// <returns>true to stop you the node of the tree, false to stop inspecting</returns>
        bool Inspect(Predicate<T> inspector);
    }
}
