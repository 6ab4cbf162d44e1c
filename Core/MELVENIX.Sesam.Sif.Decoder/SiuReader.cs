using MELVENIX.Sesam.SifApi.Core;
using System.Globalization;
using System.Reflection;
using System.Text;
namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    ///     SIU decoder
    /// </summary>
    public sealed class SiuReader : IDisposable
    {
        private readonly long _baseStreamLength;

        /// <summary>
        ///     blank string of length 8 characters
        /// </summary>
        private readonly string _blanks8;

        /// <summary>
        ///     Next control and name for reading of a SIF card
        /// </summary>
        private byte[] _nextControlAndName = new byte[10];

        private string previouslyReadDataTypeName;
        private List<double> previouslyReadData;
        /// <summary>
        /// The actual stream in memory
        /// </summary>
        private Stream _stream;
        /// <summary>
        /// The memory stream object created from _buffer
        /// </summary>
        private MemoryStream _memoryStream;

        /// <summary>
        /// A one million byte window into the stream; _position is the absolute stream offset and
        /// _memoryStream.Position the offset inside the window.
        /// </summary>
        private byte[] _buffer = new byte[1000000];
        private int readCount;
        private long _position;
        private long _currentLength;

        /// <summary>
        /// Read from position and fill the memory stream, and keep track of current length.
        /// </summary>
        private void LoadMemoryStreamFromCurrentPosition()
        {
            // The window is refilled from the absolute position, so the bytes not yet consumed are
            // reread at the start of the buffer.
            _stream.Seek(_position, SeekOrigin.Begin);
            _memoryStream.Seek(0, SeekOrigin.Begin);
            _currentLength = _stream.Read(_buffer, 0, _buffer.Length);
        }

        /// <summary>
        ///     Read a number of bytes from the underlying stream with load from input stream when buffer is empty
        /// </summary>
        /// <param name="n">number of bytes to read.</param>
        /// <param name="buffer">The buffer to write to.</param>
        private void ReadBytes(int n, byte[] buffer)
        {
            //**
            //* Too far
            if (_position + n > _baseStreamLength)
            {
                // The whole request is checked against the stream length before reading, so a
                // truncated file fails here rather than giving short data.
                throw new Exception("Read beyond length of stream");
            }

            //**
            //* Need to read and buffer read
            if (_currentLength < _memoryStream.Position + n)
            {
                // Reload when fewer than n bytes are left in the window, so one read never crosses
                // the window end.
                LoadMemoryStreamFromCurrentPosition();
            }

            _position += _memoryStream.Read(buffer, 0, n);
        }

        /// <summary>
        ///     Read a number of bytes from the underlying stream with load from input stream when memory stream is empty
        /// </summary>
        /// <param name="n">number of bytes to read.</param>
        /// <returns></returns>
        private byte[] ReadBytes(int n)
        {
            var b = new byte[n];
            ReadBytes(n, b);
            return b;
        }

        private int ReadControlAndName()
        {
            // A full control and name header takes 10 bytes: 2 control bytes and an 8 character
            // name; only the last card's 2-byte control is allowed as a shorter tail.
            if (_baseStreamLength >= 10 + _position)
            {
                ReadBytes(10, _nextControlAndName);
                // Only the very first header in the file is checked for the file's first byte.
                if (_position == 10 &&
                    _nextControlAndName[0] != CoreDefinitions.GetFirstByteAtSiuFile())
                {
                    throw new ApplicationException(@"SiuReader.ReadControlAndName - Unknown first byte = " +
                                                   _nextControlAndName[0].ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    return 10;
                }
            }
            //*
            //* On last card
            else if (_baseStreamLength >= 2 + _position)
            {
                ReadBytes(2, _nextControlAndName);
                // The 2-byte tail must carry the end marker in its second byte, which EndOfFile
                // tests later.
                if (_nextControlAndName[1] != CoreDefinitions.GetLastByteAtSiuFile())
                {
                    throw new ApplicationException(@"SiuReader.ReadControlAndName - Unknown last byte = " +
                                                   _nextControlAndName[1].ToString(CultureInfo.InvariantCulture));
                }

                return 2;
            }

            // 0 means nothing was read, and _nextControlAndName keeps its last contents.
            return 0;
        }


        /// <summary>
        ///     Read data buffer
        /// </summary>
        private byte[] _readTheSingleDataBuffer = new byte[16];

        /// <summary>
        ///     Constructor of the ISiuReader interface implementation.
        /// </summary>
        /// <param name="stream"></param>
        public SiuReader(Stream stream)
        {
            _memoryStream = new MemoryStream(_buffer);
            _stream = stream;
            _baseStreamLength = _stream.Length;
            LoadMemoryStreamFromCurrentPosition();

            // Text lines are prefixed with 8 blanks to stand for the empty name field of a
            // continuation line.
            _blanks8 = string.Empty.PadRight(8);
            ReadControlAndNameIfSiuFile();
        }

        /// <summary>
        ///     Read control and name from file if it is a SIU file
        /// </summary>
        /// <returns></returns>
        private bool ReadControlAndNameIfSiuFile()
        {
            if (_baseStreamLength >= 2)
            {
                byte[] firstBytes = ReadBytes(2);
                // The file counts as SIU unless the first byte differs from the expected first
                // byte; the position is then reset so reading restarts from offset 0.
                bool isSiuFile = !(_position == 2 && firstBytes[0] != CoreDefinitions.GetFirstByteAtSiuFile());
                _position = 0;
                _memoryStream.Seek(0, SeekOrigin.Begin);
                if (isSiuFile)
                {
                    ReadControlAndName();
                }

                return isSiuFile;
            }

            return false;
        }

        /// <summary>
        ///     Check if the file is a SIU file.
        /// </summary>
        /// <returns>true if the file is a SIU file, otherwise false</returns>
        public bool FileTypeIsSiu()
        {
            // When the position has run past the window, the window is reloaded from the file
            // start before checking again.
            if (_position >= _memoryStream.Length)
            {
                _position = 0;
                LoadMemoryStreamFromCurrentPosition();
            }

            _position = 0;
            _memoryStream.Seek(_position, SeekOrigin.Begin);
            return ReadControlAndNameIfSiuFile();
        }

        /// <summary>
        ///     Returns true if end of file is reached, otherwise false
        /// </summary>
        /// <returns>true if end is reached, otherwise false</returns>
        public bool EndOfFile()
        {
            // The reader is at the end once the control length byte equals the end marker.
            return Convert.ToUInt16(_nextControlAndName[1]) == CoreDefinitions.GetLastByteAtSiuFile();
        }

        private bool IsBlankField()
        {
            // Bytes 2 to 7 of the header hold the name; all blanks there mark a continuation line
            // of the previous card.
            for (var i = 2; i < 8; i++)
            {
                if (Convert.ToInt16(_nextControlAndName[i]) != 32)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        ///     Reads a SIF card from an SIU file and decodes it.
        ///     At last __control = __LAST_IN_FILE and __name = LAST_DATA_TYPE
        /// </summary>
        /// <returns>ISifData instance, if reading is successfull</returns>
        /// <exception cref="ApplicationException"></exception>
        public ISifData? ReadCard()
        {
            if (!EndOfFile())
            {
                try
                {
                    readCount++;
                    List<double> data =new List<double>(64);
                    // The second control byte is the record length, 8 name bytes plus 4 bytes per
                    // value; for example 24 means four float values.
                    var bLen = Convert.ToUInt16(_nextControlAndName[1]);
                    var dataTypeName = new string(Encoding.ASCII.GetChars(_nextControlAndName, 2, 8))
                        .ToUpperInvariant().PadRight(8);
                    if (bLen == 0 )
                    {
                        throw new ApplicationException("File is corrupt.");
                    }
                    if (!char.IsLetter(dataTypeName[0]))
                    {
                        throw new ApplicationException(string.Concat("Invalid datatype name. The given datatype name is [", dataTypeName, "]."));
                    }

                    var dataType = CoreDefinitions.GetCardType(dataTypeName);

                    ReadTheSingleData(bLen, data);

                    //**
                    //* Has read some data...
                    if (data.Count > 0)
                    {
                        // Card types up to TdTextCard are text cards; their numbers are followed
                        // by the text lines, not continuation lines.
                        if (dataType <= CoreDefinitions.CardType.TdTextCard)
                        {
                            if (data[0] <= 0)
                            {
                                throw new ApplicationException(
                                    "Invalid card specification. First datafield on a text card cannot be zero.");
                            }

                            var ret = ReadSifTextCard(dataType, dataTypeName, data);
                            ReadControlAndName();
                            previouslyReadData = data;
                            previouslyReadDataTypeName = dataTypeName;
                            return ret;
                        }
                        else
                        {
                            // Continuation lines with a blank name append their values to this
                            // card; the first named header starts the next card and is kept for
                            // the next call.
                            while (ReadControlAndName() > 2)
                            {
                                if (IsBlankField())
                                {
                                    bLen = Convert.ToUInt16(_nextControlAndName[1]);
                                    // A length of 8 or less carries no values and is skipped.
                                    if (bLen > 8)
                                    {
                                        ReadTheSingleData(bLen, data);
                                    }
                                }
                                else
                                {
                                    previouslyReadData = data;
                                    previouslyReadDataTypeName = dataTypeName;
                                    return CreateSifCard(dataTypeName, data);
                                }
                            }

                            previouslyReadData = data;
                            previouslyReadDataTypeName = dataTypeName;
                            return CreateSifCard(dataTypeName, data);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Every failure is wrapped with the last card type read and the count of cards
                    // read before this one.
                    throw new ApplicationException(
                        $"{MethodBase.GetCurrentMethod()}: Error when reading data. The last successful data was of type {previouslyReadDataTypeName}. Number of data arrays successfully read: {(this.readCount - 1)}.",
                        e);
                }
            }

            return null;
        }

        /// <summary>
        ///     Reads the SIU file and decodes it.
        /// </summary>
        /// <returns>List of ISifData instances, if reading is successfull</returns>
        public List<ISifData> ReadSiu()
        {
            var sifCards = new List<ISifData>();

            // ReadCard returns null at the end marker and also for a header whose record holds no
            // values, so a card of that kind ends the list early.
            for (ISifData? card = ReadCard(); card != null; card = ReadCard())
            {
                sifCards.Add(card);
            }

            return sifCards;
        }

        /// <summary>
        ///     Create a SIF card
        /// </summary>
        /// <param name="currentDataTypeName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private static ISifData CreateSifCard(string currentDataTypeName, ICollection<double> data)
        {
            var c = SifDataFactory.Create(currentDataTypeName);
            c.SetData(data);
            // The data list is cleared after being handed over, so values from one card are not
            // carried into the next.
            data.Clear();
            return c;
        }


        /// <summary>
        ///     Read the single datatype types
        /// </summary>
        /// <param name="numberOfBytesToRead"></param>
        /// <param name="data"></param>
        private void ReadTheSingleData(ushort numberOfBytesToRead, List<double> data)
        {
            // The 8 name bytes are already consumed; the rest holds 4-byte floats, for example 40
            // bytes give 8 values.
            int n = (numberOfBytesToRead - 8) / 4;

            //**
            //* Variable number of doubles, upgrade size of data buffer
            if (numberOfBytesToRead - 8 > _readTheSingleDataBuffer.Length)
            {
                // The buffer only grows, so it is reused across cards.
                Array.Resize(ref _readTheSingleDataBuffer, numberOfBytesToRead - 8);
            }

            ReadBytes(numberOfBytesToRead - 8, _readTheSingleDataBuffer);

            for (int i = 0; i < n; i++)
            {
                data.Add(BitConverter.ToSingle(_readTheSingleDataBuffer, i * 4));
            }
        }

        /// <summary>
        ///     Create a text type SifCard
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="dataTypeName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private ISifData ReadSifTextCard(CoreDefinitions.CardType dataType, string dataTypeName, List<double> data)
        {
            var c = SifDataFactory.Create(dataTypeName);
            c.SetData(data);
            data.Clear();

            var textList = new List<string>();
            if (dataType == CoreDefinitions.CardType.DateTextCard)
            {
                // For date text cards the third value is the number of text lines.
                var numberOfLines = Convert.ToInt32(c.Data[2]);
                textList.Add(ReadSifTextCardText(numberOfLines));
            }
            else
            {
                var codeDataTypeCardDigits = Convert.ToInt32(c.Data[2]);
                textList.Add(ReadSifTdTextCardText(codeDataTypeCardDigits));
                var codeDataTypeCardTextDigits = Convert.ToInt32(c.Data[3]);
                // The fourth value's hundreds digits give the line count of a second text block;
                // below 100 no second block is read.
                if (textList.Count > 0 && codeDataTypeCardTextDigits / 100 > 0)
                {
                    textList.Add(ReadSifTdTextCardText(codeDataTypeCardTextDigits));
                }
            }

            c.TextList = textList;
            return c;
        }

        /// <summary>
        ///     Read text where the first two chars indictates the line length
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        private string ReadSifTdTextCardText(int code)
        {
            // The code packs the line count in its hundreds and the line length in its last two
            // digits; for example 205 means 2 lines, and only the 2 is used when reading.
            return 
                string.Empty + 
                    ReadSifTdTextCardTextBase(code / 100);
        }

        /// <summary>
        ///     Read text where the first two chars indictates the line length
        /// </summary>
        /// <param name="numberOfLines"></param>
        /// <returns></returns>
        private string ReadSifTdTextCardTextBase(int numberOfLines)
        {
            string text =
                string.Empty + 
                _blanks8// first eight are blanks
                    ;

            for (var i = 0; i < numberOfLines; i++)
            {
                // Each text line has its own 2-byte control, whose second byte is the length of
                // the text that follows.
                byte[] bLen = ReadBytes(2);
                text += new string(Encoding.ASCII.GetChars(ReadBytes(bLen[1])));
                if (i < numberOfLines - 1)
                {
                    text += Environment.NewLine + _blanks8; // name field are blanks
                }
            }

            return text;
        }

        /// <summary>
        ///     Read text where the first two chars indictates the line length
        /// </summary>
        /// <param name="numberOfLines"></param>
        /// <returns></returns>
        private string ReadSifTextCardText(int numberOfLines)
        {
            var text = string.Empty;
            for (var i = 0; i < numberOfLines; i++)
            {
                byte[] bLen = ReadBytes(2);
                text += new string(Encoding.ASCII.GetChars(ReadBytes(bLen[1])));
                if (i < numberOfLines - 1)
                {
                    text += Environment.NewLine;
                }
            }

            return text;
        }

        /// <summary>
        ///     Does nothing; use Close to close the underlying stream.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        ///     Close the underlying stream.
        /// </summary>
        public void Close()
        {
            // Closes the stream given to the constructor as well; Dispose leaves it open.
            _stream.Close();
            _memoryStream.Close();
        }
    }
}
