/*
 * Contract for reading joint check records from the file at the given path into a read-only list.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Wind.DamageResults.Hdf5
{
    public interface IUlsHdf5JointCheckParser
    {
        IReadOnlyList<UlsHdf5JointCheckRecord> ParseJointCheckResults(string filePath);
    }
}
