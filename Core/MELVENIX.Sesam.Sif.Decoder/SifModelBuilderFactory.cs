/*
 * Supplies the ISifModelBuilder implementation, a SifSequentialModelBuilder working in the given
 * user folder.
 */
using MELVENIX.Sesam.SifApi.Core;
using System.Text;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public static class SifModelBuilderFactory
    {

        public static ISifModelBuilder Create(string userFolder)
        {
            return new SifSequentialModelBuilder(userFolder);
        }
    }
}
