using System.Collections.Generic;
using System.IO;
using GALDALOR.Sesam.Commons.IO;

namespace GALDALOR.Sesam.Commons.ExecutionModel;

    public static class StreamWriterExtensions
    {
        /// <summary>
        /// Writes one card to the stream; the overloads below take the card as an id with numeric
        /// values.
        /// </summary>
        public static void WriteCard(this StreamWriter writer, SifCard card)
    {
    }

    public static void WriteCard(this StreamWriter writer, string id, IEnumerable<double> values)
    {
    }

    /// <summary>
    /// The params form allows values to be listed inline, for example WriteCard(writer, id, 1.0,
    /// 2.0).
    /// </summary>
    public static void WriteCard(this StreamWriter writer, string id, params double[] values)
    {
    }

    public static void WriteTextCard(this StreamWriter writer, string id, string text, params double[] values)
    {
    }
  }
