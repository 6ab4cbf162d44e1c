/*
 * Wraps an already opened result stream. On request it decodes the header, then the pointer tables
 * and arrays, and passes the arrays to a data group reader that collects the sorted head
 * addresses.
 */
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public class ResultFileAdapter : IResultFileAdapter
    {
        public IDataGroupReader DataGroupHeadAddresses { get; }

        public void GetDataGroupSetOfHeadAddresses()
        {
          IHeaderReader headerReader = new HeaderReader();
          headerReader.DecodeSinHeader(ref this._sinFileStream);

          PointerTableReader pointerTableReader = new PointerTableReader();
          // With no results in the header, nothing past the header is read and
          // DataGroupHeadAddresses stays empty as constructed.
          if (headerReader.ResultsFound)
          {
            pointerTableReader.Create(ref this._sinFileStream, headerReader.Results, headerReader.NSPI);
            DataGroupHeadAddresses.CreateSetOfOneSorted(ref this._sinFileStream, pointerTableReader.PointerTableArrays, headerReader.NSPI);
          }
        }

        #region construction

        public ResultFileAdapter(Stream sinFileStream)
        {
            this._sinFileStream = sinFileStream;
            DataGroupHeadAddresses = new DataGroupReader();
        }

        #endregion construction

        #region Member
        /// <summary>
        /// Shared by every call. This class never closes it.
        /// </summary>
        private Stream _sinFileStream;
        #endregion Member
    }
}
