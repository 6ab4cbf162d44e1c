/*
 * Serves reads from an in-memory copy of a window of the stream instead of from the stream itself.
 * A window is loaded on the first read or seek, and again whenever a read would run past the
 * window or a seek lands outside it. Each load keeps some bytes before the target position, so
 * short backward seeks stay in memory. ReadDouble and ReadInt64 go through ReadBytes, so they
 * share the same window.
 */
namespace MELVENIX.Sesam.Sif.Decoder;

internal class BufferedBinaryReader : BinaryReader
{

    /// <summary>
    /// Total window length in bytes, which includes the bytes kept before the target position.
    /// </summary>
    private int _forwardBufferBytes;
    private int _backwardBufferBytes;
    private long _bufferStartPositionInStream;
    private bool _hasBuffered;
    private MemoryStream _memoryStream;
    private Stream _underlyingStream;



    public BufferedBinaryReader(Stream stream, int backwardBufferKb, int forwardBufferKb) : base(stream)

    {
        // Buffer Size
        _forwardBufferBytes = 1024 * forwardBufferKb;
        _backwardBufferBytes = 1024* backwardBufferKb;
        _underlyingStream = stream;
        _hasBuffered = false;
    }

    public override byte[] ReadBytes(int numBytesToRead)
    {
        if (!_hasBuffered)
        {
            FillInternalBuffer(0);
        }
        else if (_memoryStream.Position + numBytesToRead > _forwardBufferBytes)
        {
            FillInternalBuffer(_bufferStartPositionInStream + _memoryStream.Position);
        }

        var result = new byte[numBytesToRead];
        _memoryStream.Read(result,0,numBytesToRead);
        return result;
    }

    public override double ReadDouble()
    {
        return BitConverter.ToDouble(ReadBytes(8), 0);
    }

    public override long ReadInt64()
    {
        return BitConverter.ToInt64(ReadBytes(8), 0);
    }

    public bool Seek(long position)
    {
        if (_memoryStream == null)
        {
            FillInternalBuffer(position);
        }
        else
        {
            // This calculation is needed because the seek is relative to position in whole stream  not the buffered array
            var adjustedPos = position - _bufferStartPositionInStream;
            if (adjustedPos < 0)
            {
                FillInternalBuffer(position);
            }
            else if (adjustedPos > _memoryStream.Length)
            {
                FillInternalBuffer(position);
            }
            else if (adjustedPos != _memoryStream.Position)
            {
                _memoryStream.Seek(adjustedPos, SeekOrigin.Begin);
            }
        }
        return true;
    }

    private void FillInternalBuffer(long startPos)
    {
        // With 1 KB kept back and a 4 KB window, a target of 10000 starts the window at 8976,
        // loads up to 4096 bytes and sets the position to 1024. A target of 300 starts the window
        // at 0 with position 300.
        Int64 backwardBuffer = Math.Min(startPos, _backwardBufferBytes);
        _bufferStartPositionInStream = startPos - backwardBuffer;


        // Always seek into the underlying stream only where it needs to be
        if (_bufferStartPositionInStream != _underlyingStream.Position)
        {
            _underlyingStream.Seek(_bufferStartPositionInStream, SeekOrigin.Begin);
        }

        // Determine the number of bytes to put in memory
        var numBytesToread = (int)Math.Min(_forwardBufferBytes, _underlyingStream.Length - _bufferStartPositionInStream);
        // Fill in the buffer 
        var buffer = base.ReadBytes(numBytesToread);
        _memoryStream = new MemoryStream(buffer);
        _memoryStream.Position = backwardBuffer;
        _hasBuffered = true;
    }

    public long Position()
    {
        return _memoryStream == null ? 0 : _bufferStartPositionInStream + _memoryStream.Position;
    }

}
