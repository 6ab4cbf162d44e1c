/*
 * Runs a merge as a WindMerger with interpolation turned off, calling AddLoads once and reporting
 * the outcome as a tuple instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Wind
{
    public class StaticLoadsMerger : WindMerger
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        public StaticLoadsMerger(WindOperatorConfiguration config)
            : base(config)
        {
            // Assigned after the base constructor has run, so it overrides any value the base set.
            Interpolate = false;
        }
        public override (bool success, string lcGroups, string errorMessage) Execute()
        {
            Log.Info("Starting: static wave loads merging.");
            Stopwatch sw = Stopwatch.StartNew();
            string debugMessage;
            try
            {
                // On success, the tuple's second element carries OutputFileName.
                AddLoads(null, null, Config.LcNodeIdsInWindFile);
                Log.Info($"Merging time: {sw.Elapsed}");
                return (true, OutputFileName, "OK");
            }
            catch (Exception e)
            {
                // The string Log.Debug returns becomes both the logged text and the error message
                // handed back to the caller.
                debugMessage = Log.Debug(e);
                Log.Error("Error in StaticLoadsMerger: " + debugMessage);
            }
            return (false, string.Empty, debugMessage);
        }
    }
}
