/*
 * Holds the cards of one SIF file both in file order (Cards) and grouped by identifier
 * (CardCollections). Load calls a reader's ReadCard until it returns null and adds each card to
 * both. Save writes Cards back in order, and each card picks its own text or numeric form.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace GALDALOR.Sesam.Commons.IO;

public class SifFile
{
    public SifFile()
    {
        Cards = new SifCardCollection();
        CardCollections = new Dictionary<string, SifCardCollection>();
    }

    public Dictionary<string, SifCardCollection> CardCollections { get; }

    public SifCardCollection Cards { get; }

    public void Add(SifCard card)
    {
        Cards.Add(card);
        GetCards(card.Ident, true).Add(card);
    }

    /// <summary>
    /// Maps each card with one identifier by the integer part of its value at keyIndex, so 12.9
    /// becomes 12. An unknown identifier gives an empty dictionary; a card that is too short, or a
    /// repeated key, throws this namespace's FormatException.
    /// </summary>
    public Dictionary<int, SifCard> GetCardDictionary(string id, int keyIndex)
    {
        var cards = new Dictionary<int, SifCard>();
        var sifCardCollection = GetCards(id);
        if (sifCardCollection != null)
            foreach (var card in sifCardCollection)
            {
                if (card.Length <= keyIndex)
                    throw new FormatException("Error in SIF card, wrong data length. " + card);
                var key = (int)card[keyIndex];
                if (cards.ContainsKey(key))
                    throw new FormatException("Key already added.");
                cards.Add(key, card);
            }

        return cards;
    }

    public SifCardCollection GetCards(string id)
    {
        return GetCards(id, false);
    }

    /// <summary>
    /// With create set, a missing identifier gets a new empty collection, so Add never needs a null
    /// check.
    /// </summary>
    public SifCardCollection GetCards(string id, bool create)
    {
        if (CardCollections.TryGetValue(id, out var sifCardCollection))
            return sifCardCollection;

        if (create)
        {
            var cardCollection = new SifCardCollection();
            CardCollections[id] = cardCollection;
            return cardCollection;
        }

        return null;
    }

    public static SifFile Load(Stream stream, IReadOnlySet<string> cardFilter, IProgress<double>? progress = null)
    {
        // Disposing the reader also closes the stream.
        using (var reader = new FilteredSifReader(stream, cardFilter, progress))
            return Load(reader);
    }

    public static SifFile Load(Stream stream, EventHandler<SifReader.ReadProgressEventArgs> progressChanged = null)
    {
        using (var reader = new SifReader(stream))
            return Load(reader, progressChanged);
    }

    public static SifFile Load(SifReader r, EventHandler<SifReader.ReadProgressEventArgs> progressChanged = null)
    {
        // The handler is attached only for this load and removed afterwards; a FilteredSifReader
        // never raises it.
        if (progressChanged != null)
            r.ProgressChanged += progressChanged;
        var sifFile = new SifFile();
        SifCard c;
        while ((c = r.ReadCard()) != null)
            sifFile.Add(c);
        if (progressChanged != null)
            r.ProgressChanged -= progressChanged;

        return sifFile;
    }

    public void Save(SifWriter w)
    {
        foreach (var card in Cards)
            card.Write(w);
    }

    public class SifCardCollection : Collection<SifCard>
    {
    }
}
