/*
 * Contract for reading member check records from the file at the given path into a read-only list.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Wind.DamageResults.Hdf5
{
    public interface IUlsHdf5MemberCheckParser
    {
        IReadOnlyList<UlsHdf5MemberCheckRecord> ParseMemberCheckResults(string filePath);
    }
}
