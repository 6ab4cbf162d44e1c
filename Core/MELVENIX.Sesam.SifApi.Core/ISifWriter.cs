namespace MELVENIX.Sesam.SifApi.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// Writes cards from ISifData, or from an id with double or float values as sequences or
    /// arrays. It also writes text cards, matrices and Sin cards, and supports WriteIend, Flush and
    /// Close.
    /// </summary>
    public interface ISifWriter
    {
        void Flush();
        void Close();
        void WriteCard(ISifData card, bool skipFirstEntry = false);
        void WriteCard(string id, IEnumerable<double> values, bool skipFirstEntry = false);
        void WriteCard(string id, IEnumerable<float> values, bool skipFirstEntry = false);
        void WriteCard(string id, double[] values, bool skipFirstEntry = false);
        void WriteCard(string id, float[] values, bool skipFirstEntry = false);
        /// <summary>
        /// params lets the values be passed inline, and nRows and nCols describe how that flat
        /// array is laid out.
        /// </summary>
        void WriteMatrix(int nRows, int nCols, params double[] values);
        void WriteTextCard(string id, List<string> text, double[] values, bool skipFirstEntry = false);
        /// <summary>
        /// The WriteSinCard overloads take writeFirst defaulting to true, while the other card
        /// writers take skipFirstEntry defaulting to false.
        /// </summary>
        void WriteSinCard(string id, List<string> textData, List<float> data, bool writeFirst = true);
        void WriteSinCard(string id, List<float> data, bool writeFirst = true);
        void WriteIend(int continuation = 0);
    }
}
