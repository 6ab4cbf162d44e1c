using System.Linq;

namespace gh.CalcResults
{
    /// <summary>
    /// Wrapper enum to simplify control of closing byte code day file i/o streams on destructing of an object (and saves the C++ DLL from requiring details of behaviour defined in GHBladedCommon
    /// </summary>
    public enum IOStreamFinalisation
    {
        /// <summary>
        /// 0 closes the open streams when the object is destroyed; 1 leaves them open.
        /// </summary>
        DetructOpenIOStreams,
        RetainOpenIOStreams
    };
}
