/*
 * A concrete task that runs the base Sesam executable workflow unchanged. ExecuteTask only
 * forwards to the base class, which gives subclasses such as SesamCoreTask a non-abstract type to
 * derive from.
 */
#nullable enable
using System.Runtime.CompilerServices;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.One.TaskExecution.ExecutionModel.Core;
using OBBEBEX.Sesam.Commons.ExecutionModel;
using OBBEBEX.Sesam.Commons.ExecutionModel.CloudProviders;
using GALDALOR.Sesam.Commons.ExecutionModel;

namespace OBBEBEX.Sesam.Commons.ExecutionModel.Tasks
{
    public class GenericSesamTask
        : SesamExecutableTask<SesamExecutableContext>
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GenericSesamTask()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExecuteTask(IScope scope, SesamExecutableContext context)
        {
            base.ExecuteTask(scope, context);
        }
    }
}
