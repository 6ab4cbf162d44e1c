/*
 * Writes result cards from an ISifData, or from an id with double or float values, and supports
 * WriteIend and FlushAndClose.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    using System.Collections.Generic;

    public interface ISifResultWriter
    {
        void FlushAndClose();
        void WriteCard(ISifData sifData);
        void WriteCard(string id, IEnumerable<double> values);
        void WriteCard(string id, IEnumerable<float> values);
        void WriteIend(int continuation = 0);
    }
}
