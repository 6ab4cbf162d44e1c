/*
 * Runs an async action over each item, keeping at most the given number of tasks in flight, then
 * awaits the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MELVENIX.Sesam.Wind.StructureCompute;

public static class ParallelProcessingHelper
{
    public static async Task Process<T>(this IEnumerable<T> itemsToProcess,
        Func<T, Task> asyncProcessingAction,
        int numberOfParallelTasks = 10)
    {
        var tasks = new HashSet<Task>();

        foreach (var item in itemsToProcess)
        {
            var task = asyncProcessingAction(item);
            tasks.Add(task);

            // At the limit, this waits for one task and prunes the finished ones, so with a limit
            // of 1 the items run one at a time.
            if (tasks.Count == numberOfParallelTasks)
            {
                //  Wait till one of the task completes 
                await Task.WhenAny(tasks);
                tasks.RemoveWhere(task => task.IsCompleted || task.IsFaulted);
            }
        }

        //  Wait for any tasks still active
        if (tasks.Any()) await Task.WhenAll(tasks);
    }
}
