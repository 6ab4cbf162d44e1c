/*
 * Holds a list of long addresses; AddressList stays null until something assigns it.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Decoder;

public class DataTypeAddress
{
    public List<long> AddressList;
}
