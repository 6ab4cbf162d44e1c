/*
 * Declares two card readers. ISifModelReader exposes its source stream and reads one card at a
 * time. ISifReader also reads all cards at once, offers an extended read and has a settable
 * Format.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    using System.Collections.Generic;
    using System.IO;

    public interface ISifModelReader
    {
        Stream SinFileStream { get; }

        ISifData ReadCard();
        bool EndOfFile { get; }

        void Close();
    }

    public interface ISifReader
    {
        ISifData ReadCard();
        List<ISifData> ReadAllCards();

        bool EndOfStream { get; }
        bool EndOfFile { get; }

        ISifData ReadCardExtended();
        string Format { get; set; }

        void Close();
    }
}
