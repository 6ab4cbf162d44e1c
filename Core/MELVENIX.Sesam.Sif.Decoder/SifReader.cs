using csFastFloat;
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MELVENIX.Sesam.Sif.Decoder
{
  public sealed class SifReader : StreamReader, ISifReader
  {
    private string _ident;
    private bool _parseAsText;
    private string _currentLine;

    //Extended SIF files
    public string Format { get; set; } = "FORMAT16";

    public static double[] ParseCurrentLineExtended(string currentLine, string format = "FORMAT16")
    {
      // Any format other than "FORMAT16" is read as 24-character fields.
      int numberWidth = format == "FORMAT16" ? 16 : 24;
      return ParseCurrentLine(currentLine, numberWidth);
    }

    /// <summary>
    /// Layout is an 8-character ident followed by up to four number fields. With width 16 the line
    /// is cut to 8 + 64 = 72 characters. Blank, zero or unparsable fields stay 0, and a short final
    /// field is read as it stands.
    /// </summary>
    public static double[] ParseCurrentLine(string currentLine, int numberWidth = 16)
    {
      var arr = new double[4];
      var totalWidth = Math.Min(currentLine.Length, 8 + 4 * numberWidth);
      var startIndex = 8;
      var idx = 0;
      while ((totalWidth - startIndex) > 0)
      {
        var span = currentLine.AsSpan(startIndex, Math.Min(numberWidth, currentLine.Length - startIndex));
        // Skips parsing for the common exact zero text, since the array already holds 0.
        if (span != _zero &&
            FastDoubleParser.TryParseDouble(span, out double result, NumberStyles.Float, '.'))
        {
          arr[idx] = result;
        }
        startIndex += numberWidth;
        idx++;
      }
      return arr;
    }

    public SifReader(Stream s) : base(s)
    {
      _ident = "XPQ";
      _parseAsText = false;
    }

    public ISifData ReadCard()
    {
      ISifData sifCard = null;
      // Each line adds four values. The buffer starts at 100 and doubles when full, then is
      // trimmed to n when the card is complete.
      var data = new double[100];
      int n = 0;

      while (true)
      {
        // _currentLine is kept across calls. When a card ends on the next ident line, that line
        // opens the following card on the next call.
        if (_currentLine == null)
        {
          if (this.EndOfStream)
            break;
          _currentLine = this.ReadLine();
        }

        var ident = _currentLine?[..Math.Min(_currentLine.Length, 8)].Trim();

        //Look for a new card
        if (!string.IsNullOrEmpty(ident))
        {
          //Found a new card (return the current card from the start of the method)
          if (sifCard != null)
          {
            Array.Resize(ref data, n);
            sifCard.SetData(data);
            return sifCard;
          }

          //Create a new card
          sifCard = CreateCard(ident);

          //Update parse type
          if (ident != _ident)
          {
            if (CoreDefinitions.IsSifTdTextDataType(ident) || CoreDefinitions.IsSifBasicTextDataType(ident))
              _parseAsText = true;
            else
              _parseAsText = false;
            _ident = ident;
          }
        }

        //Parse the line regardless (if it is a new card, the initial lines with numbers will be parsed)
        var parsedCurrentLine = ParseCurrentLine(_currentLine, 16);

        //If we need more space in our card data array, allocate more (double its size)
        if (parsedCurrentLine.Length + n > data.Length)
        {
          Array.Resize(ref data, 2 * data.Length);
        }
        parsedCurrentLine.CopyTo(data, n);
        n += parsedCurrentLine.Length;

        //Card type is either text or numeric
        if (_parseAsText)
        {
          // This reads ahead up to the next ident line and leaves it in _currentLine for the loop
          // to handle.
          ParseTextCard(sifCard);
        }
        //Numeric cards only need _currentLine to be set to null
        else
        {
          _currentLine = null;
        }
      }

      Array.Resize(ref data, n);

      if (sifCard != null)
      {
        sifCard.SetData(data);
      }

      return sifCard;
    }

    public List<ISifData> ReadAllCards()
    {
      var allCards = new List<ISifData>();
      while (!EndOfFile)
      {
        allCards.Add(ReadCard());
      }
      return allCards;
    }

    /// <summary>
    /// Not at end while a read-ahead line is waiting, even when the stream is used up.
    /// </summary>
    public new bool EndOfFile => EndOfStream && _currentLine == null;

    //Read SIF file with extended card format
    public ISifData ReadCardExtended()
    {
      ISifData sifCard = null;
      var data = new List<double>();

      while (true)
      {
        if (_currentLine == null)
        {
          if (this.EndOfStream)
            break;
          _currentLine = ReadLine();
        }

        string ident = _currentLine?.Substring(0, Math.Min(_currentLine.Length, 8)).Trim();

        //Look for a new card
        if (!string.IsNullOrEmpty(ident))
        {
          //Found a new card (return the current card from the start of the method)
          if (sifCard != null)
          {
            sifCard.SetData(data);
            return sifCard;
          }
          //Create a new card
          sifCard = CreateCard(ident);
        }

        //Parse extended format
        data.AddRange(ParseCurrentLineExtended(_currentLine, Format));

        //Card type is either text or numeric
        if (CoreDefinitions.IsSifTdTextDataType(ident) || CoreDefinitions.IsSifBasicTextDataType(ident))
        {
          ParseTextCard(sifCard);
        }
        //Numeric cards only need _currentLine to be set to null
        else
        {
          _currentLine = null;
        }
      }

      if (sifCard != null)
      {
        sifCard.SetData(data);
      }

      return sifCard;
    }

    private ISifData CreateCard(string ident)
    {
      return SifDataFactory.Create(ident);
    }

    private void ParseTextCard(ISifData sifTextCard)
    {
      var textList = new List<string>();
      while (true)
      {
        _currentLine = ReadLine();

        // A null line means end of stream, which ends the text. A non-empty ident starts the next
        // card.
        var ident = _currentLine?.Substring(0, Math.Min(_currentLine.Length, 8)).Trim();

        if (!string.IsNullOrEmpty(ident))
        {
          break;
        }
        else
        {
          if (_currentLine != null)
            textList.Add(_currentLine.TrimStart());
          else
            break;
        }
      }
      sifTextCard.TextList = textList;
    }
    #region ISifReader implementation
    bool ISifReader.EndOfStream => EndOfStream;
    #endregion
    private static readonly string _zero = "  0.00000000E+00";
  }
}
