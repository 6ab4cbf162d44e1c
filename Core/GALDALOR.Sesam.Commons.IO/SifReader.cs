/*
 * Reads a SIF stream one card at a time. A card is an identifier line plus any following lines
 * that begin with a space. Each line holds an 8-column identifier field followed by 16-column
 * numeric fields, which are collected in the shared buffer and then copied into the card.
 * Identifiers that are DATE or start with T produce text cards, whose text lines ReadText
 * collects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace GALDALOR.Sesam.Commons.IO;

public class SifReader : ISifReader, IDisposable
{
    protected const int ProgressChangedNotificationInterval = 100;
    protected readonly List<double> buffer = new List<double>(32);
    protected readonly StreamReader reader;
    protected long length = -1;
    protected int lineNumber;

    public event EventHandler<ReadProgressEventArgs> ProgressChanged;

    public SifReader(Stream s)
    {
        reader = new StreamReader(s);
        lineNumber = 0;
    }

    public int CurrentLineNumber => lineNumber;

    [Obsolete]
    public bool EndOfFile => reader.EndOfStream;

    public void Dispose()
    {
        reader.Dispose();
    }

    public virtual SifCard ReadCard()
    {
        SifCard card = null;

        // The stream length is read once, on the first call, to turn positions into progress
        // fractions.
        if (this.length < 0)
            this.length = reader.BaseStream.Length;

        var length = this.length;

        // Without a ProgressChanged handler, no progress is computed.
        if (ProgressChanged == null)
            length = -1L;

        buffer.Clear();
        // The card's line number is that of its identifier line.
        var ln = lineNumber + 1;

        while (!reader.EndOfStream)
        {
            lineNumber++;

            if (length > 0 && lineNumber % ProgressChangedNotificationInterval == 0)
            {
                var position = reader.BaseStream.Position;
                OnProgressChanged((double)position / length);
            }

            var str = reader.ReadLine()?.TrimEnd(' ');

            if (str == null)
                break;

            var len = str.Length;

            if (card == null)
            {
                var ident = str[..Math.Min(8, len)].Trim();

                card = CreateCard(ident);
            }

            var pos = 8;
            // A 56-character line, GCOORD padded to 8 columns plus three 16-column fields, yields
            // values from columns 8, 24 and 40; a NUL in a field counts as 0.
            while (pos < len && str[pos] != '\r')
            {
                if (str[pos] == '\0')
                    buffer.Add(0);
                else
                    buffer.Add(double.Parse(str.Substring(pos, 16), CultureInfo.InvariantCulture));
                pos += 16;
            }

            if (card is SifTextCard textCard)
                textCard.Text = ReadText();

            // A next line that starts with a space continues this card; anything else, including
            // the end of the stream, ends it.
            if (reader.Peek() != ' ')
                break;
        }

        if (card != null)
        {
            card.SetData(buffer.ToArray());
            card.LineNumber = ln;
        }

        return card;
    }

    protected virtual SifCard CreateCard(string ident)
    {
        if (ident == "DATE" ||
            ident.Length > 0 && ident[0] == 'T')
            return new SifTextCard(ident);

        return new SifCard(ident);
    }

    protected string ReadText()
    {
        var sb = new StringBuilder();

        string line;
        do
        {
            // The first following line is always taken as text, and further lines are taken while
            // they begin with a space; each is trimmed and joined with a newline.
            line = reader.ReadLine();
            if (line == null)
                break;

            lineNumber++;

            if (sb.Length > 0)
                sb.Append("\n");
            sb.Append(line.Trim());
        } while (reader.Peek() == ' ');

        return sb.ToString();
    }

    private void OnProgressChanged(double progress)
    {
        var progressChanged = ProgressChanged;
        if (progressChanged != null)
        {
            var e = new ReadProgressEventArgs { Progress = progress };
            progressChanged(this, e);
        }
    }

    public class ReadProgressEventArgs : EventArgs
    {
        public double Progress { get; set; }
    }
}
