/*
 * Holds a list of 64-bit addresses in a public field.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public class DataTypeAddress
    {
        public List<long> AddressList;
    }
}
