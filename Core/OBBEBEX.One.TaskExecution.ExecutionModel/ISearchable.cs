using System;
using System.Collections.Generic;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    /// <summary>
    /// Specifies the searching on the execution tree
    /// </summary>
    /// <typeparam name="T">Type of the searched objects</typeparam>
    public interface ISearchable<T>
    {
        /// <summary>
        /// Find the first retrieved element which matches to the provided condition 
        /// </summary>
        /// <param name="condition">Testing condition</param>
        /// <returns>The matching element</returns>
        T FindFirst(Predicate<T> condition);

        /// <summary>
        /// Finds all the elements which match to the provided condition 
        /// </summary>
        /// <param name="condition">Testing condition</param>
        /// <returns>Result matching elements</returns>
        IEnumerable<T> FindAll(Predicate<T> condition);
    }
}
