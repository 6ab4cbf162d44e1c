/*
 * Holds a checkpoint set name and writes it after the base text under its moniker; a null name
 * adds nothing after the space.
 */
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives.Set
{
    public class ActiveCheckpointSetDirective : ExecutionDirective<ISettable>, ISettable
    {
        public string SetName { get; set; }
        public override string GetMoniker()
        {
            return "ELEMENT-SCREENING-CHECKPOINT-SET";
        }

        public override string ToString()
        {
            return base.ToString() + " " + SetName;
        }
    }
}
