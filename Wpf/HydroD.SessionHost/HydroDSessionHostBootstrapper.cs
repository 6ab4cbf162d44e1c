using System.Collections.Generic;
using GALDALOR.Sesam.Commons.Workbench.UI.Shell;

namespace HydroD.SessionHost
{
    /// <summary>
    /// Bootstrapper for HydroD SessionHost application that specifies required license keys.
    /// </summary>
    public class HydroDSessionHostBootstrapper : ScriptedModeBootstrapper
    {
        /// <summary>
        /// Only these licence keys are valid for this session host; licence leasing selects from
        /// this list.
        /// </summary>
        protected override List<string> GetValidSesamLicenceKeys()
        {
            return new List<string>
            {
                "HydroD",
                "WIND"
            };
        }
    }
}
