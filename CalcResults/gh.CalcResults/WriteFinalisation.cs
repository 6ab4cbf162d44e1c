using System.Linq;

namespace gh.CalcResults
{
    /// <summary>
    /// whether to call Finish() on the file library data writer after writing, which for CRDataWriter is expensive and prohibits further series addition, but for non-streaming cr file writing is mandatory and saves an o/p file full of zeros arising from data not fully set
    /// </summary>
    public enum WriteFinalisation
    {
        /// <summary>
        /// DontFinalise is 0 and therefore the default, so callers must ask for Finalise explicitly
        /// when the writing is not streaming.
        /// </summary>
        DontFinalise,
        Finalise
    };
}
