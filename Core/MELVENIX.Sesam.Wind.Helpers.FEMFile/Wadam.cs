/*
 * Reads a depth value from a FEM file by loading all its cards with SifReader and taking one field
 * of the first WADAMA2 card. A missing file or a missing card gives 0, and other errors propagate
 * once the reader and stream are closed.
 */
using System;
using System.Linq;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.Wind.Helpers.File;

namespace MELVENIX.Sesam.Wind.Helpers.FEMFile
{
    public static class Wadam
    {
        /// <summary>
        /// Sea depth from Wadam1 is assumed to be filled in as positive number.
        /// </summary>
        public static double ReadDepthFromWadam1FemFile(string file)
        {
            System.IO.Stream stream = null;
            SifReader sifReader = null;
            try
            {
                if (System.IO.File.Exists(file) == false)
                {
                    return 0d;
                }

                stream = FileUtils.StreamWithRetry<System.IO.FileStream>(file, 5);
                sifReader = new SifReader(stream);
                var wadama2Card =
                    sifReader.ReadAllCards().FirstOrDefault(c => c.Ident.Trim().Equals("WADAMA2", StringComparison.InvariantCultureIgnoreCase));

                // Index 5 of that card; a null card or value falls back to 0.
                return wadama2Card?[5] ?? 0d;
            }
            finally
            {
                sifReader?.Close();
                stream?.Close();
            }
        }
    }
}
