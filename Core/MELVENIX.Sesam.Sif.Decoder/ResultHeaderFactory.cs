/*
 * Builds ResultsHeader objects in two ways: for decoding, from a byte area at an offset with a
 * given NSPI, or for writing, at a file position with an IREF and an optional pointer-table
 * address that defaults to 0.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Factory class
    /// </summary>
    public static class ResultHeaderFactory
    {
        public static IResultsHeader CreateReader(int start, ref byte[] headerAreaBytes, int nspi)
        {
            return new ResultsHeader(start , ref headerAreaBytes, nspi); 
        }

        public static IHeaderData CreateWriter(long nextPositionAtSinFile, 
            int iref,
            long pointerToPointerTableForThisSuperElement = 0)
        {
            return new ResultsHeader(nextPositionAtSinFile, 
                                      iref, 
                                      pointerToPointerTableForThisSuperElement); 
        }
    }
}
