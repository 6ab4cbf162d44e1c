/*
 * A generic Sesam task whose progress reading returns 0.0 for every context.
 */
#nullable enable
using OBBEBEX.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using System.Runtime.CompilerServices;

namespace OBBEBEX.Sesam.Commons.ExecutionModel.Tasks
{
    public class SesamCoreTask : GenericSesamTask
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override double ReadProgress(SesamExecutableContext context)
        {
            return 0.0;
        }
    }
}
