/*
 * Reads a SIF stream card by card like SifReader, but builds only cards whose identifier is in the
 * filter set and skips the lines of all others. Every line goes through ReadNextLine, which counts
 * it and reports progress. TryReadIdent leaves the identifier line in currentLine for
 * ReadCardAfterIdent to parse, so the two must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace GALDALOR.Sesam.Commons.IO;

public class FilteredSifReader : SifReader
{
    private readonly IReadOnlySet<string> cardFilter;
    private readonly IProgress<double> progress;
    private string? currentLine;

    public FilteredSifReader(Stream stream, IReadOnlySet<string> cardFilter, IProgress<double>? progress = null)
        : base(stream)
    {
        this.cardFilter = cardFilter;
        this.progress = progress;
        // Progress needs the stream length, and a non-seekable stream leaves it 0, which turns
        // reporting off. Progress goes only to this IProgress; ReadCard here never raises the base
        // ProgressChanged event.
        if (progress != null)
            length = stream.CanSeek ? stream.Length : 0;
    }

    public override SifCard? ReadCard()
    {
        while (TryReadIdent(out var ident))
        {
            if (cardFilter.Contains(ident!))
                return ReadCardAfterIdent(ident!);

            // A card outside the filter is passed over together with its lines that begin with a
            // space.
            SkipCardBody();
        }

        return null;
    }

    private bool TryReadIdent(out string? cardIdentifier)
    {
        cardIdentifier = null;
        var line = ReadNextLine();
        if (line == null) return false;
        // The identifier is the first eight columns, trimmed; a line shorter than that is used
        // whole.
        cardIdentifier = line[..Math.Min(8, line.Length)].Trim();
        currentLine = line;
        return true;
    }

    private string? ReadNextLine()
    {
        if (reader.EndOfStream)
            return null;
        lineNumber++;
        ReportProgress();
        return reader.ReadLine()?.TrimEnd(' ');
    }

    private void ReportProgress()
    {
        if (progress != null && length > 0 && lineNumber % 100 == 0)
            progress.Report((double)reader.BaseStream.Position / length);
    }

    private SifCard ReadCardAfterIdent(string ident)
    {
        var card = CreateCard(ident);
        var cardLineNumber = lineNumber;
        buffer.Clear();
        ParseDataFields(currentLine!);

        if (card is SifTextCard textCard)
            textCard.Text = ReadText();

        // Numeric continuation lines begin with a space; for a text card, ReadText has already
        // consumed them.
        while (reader.Peek() == ' ')
        {
            var continuationLine = ReadNextLine();
            if (continuationLine == null) break;
            ParseDataFields(continuationLine);
        }

        card.SetData(buffer.ToArray());
        card.LineNumber = cardLineNumber;
        return card;
    }

    private void ParseDataFields(string line)
    {
        var length = line.Length;
        // Fields fill 16-column slots from column 8, so a 56-character line yields three values,
        // and a NUL in a slot counts as 0.
        var pos = 8;
        while (pos < length && line[pos] != '\r')
        {
            if (line[pos] == '\0')
                buffer.Add(0);
            else
                buffer.Add(double.Parse(line.AsSpan(pos, 16), NumberStyles.Float, CultureInfo.InvariantCulture));
            pos += 16;
        }
    }

    private void SkipCardBody()
    {
        while (reader.Peek() == ' ')
            ReadNextLine();
    }
}
