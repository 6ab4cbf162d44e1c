/*
 * Moves concept lists between the system clipboard and text, in whatever serialization format
 * getSerializationFormat reports at the moment of each call. GetConceptsFromClipboard reads the
 * clipboard text and then takes one of two paths: it reuses a cached result keyed by the text's
 * hash, or it checks the text's first characters and deserializes it. In the second case it stores
 * whatever came out, including null. PutConceptsToClipboard serializes the concepts, writes the
 * text and fills the same cache from that text, so reading it back straight away does not parse
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Pairs the hash of the clipboard text last seen with the concepts parsed from it; a null list
/// records text that did not parse.
/// </summary>
internal record ClipboardCache(int ContentHashCode, List<IConcept> ConceptsSnapshot);

public record ClipboardConceptsResult(List<IConcept> Concepts, bool IsClipboardEmpty)
{
   /// <summary>
   /// False both when Concepts is null and when it is an empty list.
   /// </summary>
   public bool HasValidConcepts => Concepts?.Any() == true;
}

public class ConceptClipboard : IConceptClipboard
{
   private readonly IClipboardService clipboardService;
   private readonly ISerializationService serializationService;
   private readonly Func<SerializationFormat> getSerializationFormat;

   /// <summary>
   /// Null until the first read or write, and set back to null whenever the clipboard text is empty
   /// or whitespace.
   /// </summary>
   private ClipboardCache clipboardCache;

   public ConceptClipboard(IClipboardService clipboardService,
                           ISerializationService serializationService,
                           Func<SerializationFormat> getSerializationFormat)
   {
      this.clipboardService = clipboardService;
      this.serializationService = serializationService;
      this.getSerializationFormat = getSerializationFormat;
   }

   public ClipboardConceptsResult GetConceptsFromClipboard()
   {
      var content = clipboardService.GetText();

      // Whitespace-only text counts as empty, so the result has IsClipboardEmpty true and Concepts
      // null.
      if (string.IsNullOrWhiteSpace(content))
      {
         InvalidateCache();
         return new ClipboardConceptsResult(null, true);
      }

      // Only the hash is kept, so any text with the same hash as the cached text is treated as
      // unchanged.
      var contentHash = content.GetHashCode();
      if (clipboardCache != null && clipboardCache.ContentHashCode == contentHash)
      {
         // A hit hands back the stored list instance itself, which is null when the cached text
         // did not parse.
         return new ClipboardConceptsResult(clipboardCache.ConceptsSnapshot, false);
      }

      var concepts = TryDeserializeConcepts(content);
      // The cache is replaced even when parsing failed, so the same unparsable text is not parsed
      // again on the next read.
      clipboardCache = new ClipboardCache(contentHash, concepts);

      return new ClipboardConceptsResult(concepts, false);
   }

   public void PutConceptsToClipboard(List<IConcept> concepts)
   {
      // Returning early also keeps SerializeMultiple from being reached, since it throws on an
      // empty collection.
      if (concepts == null || concepts.Count == 0)
      {
         return;
      }

      var serializationFormat = getSerializationFormat();
      var serializedContent = SerializeConcepts(concepts, serializationFormat);
      // The hash is of the exact text written, so a following GetConceptsFromClipboard that reads
      // that text back hits the cache.
      var contentHash = serializedContent?.GetHashCode() ?? 0;
      // The cache holds the result of parsing the written text rather than the caller's own list.
      var deserializedConcepts = TryDeserializeConcepts(serializedContent);

      clipboardService.SetText(serializedContent);
      clipboardCache = new ClipboardCache(contentHash, deserializedConcepts);
   }

   private void InvalidateCache()
   {
      clipboardCache = null;
   }

   private static bool IsValidXmlContent(string content)
   {
      // No trimming here: text such as " <?xml" with a leading space fails, unlike the JSON check.
      return !string.IsNullOrEmpty(content) && content.StartsWith("<?xml");
   }

   private static bool IsValidJsonContent(string content)
   {
      // Leading whitespace is skipped, and the text counts as JSON when its next character opens
      // an array or an object; for example "  [{" passes.
      var trimmed = content.TrimStart();

      if (trimmed.Length == 0)
      {
         return false;
      }

      return trimmed[0] == '[' || trimmed[0] == '{';
   }

   private string SerializeConcepts(IEnumerable<IConcept> concepts,
                                    SerializationFormat format)
   {
      using (var stream = new System.IO.MemoryStream())
      {
         serializationService.SerializeMultiple(concepts, stream, format);
         // Use ToArray() only as fallback - TryGetBuffer is more efficient when available
         if (stream.TryGetBuffer(out var buffer) && buffer.Array != null)
         {
            // Offset and Count limit decoding to the bytes actually written, since the underlying
            // array can be longer than the data.
            return System.Text.Encoding.UTF8.GetString(
               buffer.Array,
               buffer.Offset,
               buffer.Count);
         }

         return System.Text.Encoding.UTF8.GetString(stream.ToArray());
      }
   }

   private List<IConcept> TryDeserializeConcepts(string content)
   {
      // Returns null for blank text, for text whose start does not fit the current format and for
      // any exception from parsing.
      if (string.IsNullOrWhiteSpace(content) || !IsValidContent(content))
      {
         return null;
      }

      try
      {
         return DeserializeConcepts(content);
      }
      catch (Exception)
      {
         return null;
      }
   }

   private bool IsValidContent(string content)
   {
      var format = getSerializationFormat();
      // Any format other than XML is checked with the JSON rule.
      return format != SerializationFormat.XML
                ? IsValidJsonContent(content)
                : IsValidXmlContent(content);
   }

   private List<IConcept> DeserializeConcepts(string content)
   {
      using var stream =
         new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(content));

      // The format is read again here, so parsing uses the one current at this moment.
      var format = getSerializationFormat();

      // DeserializeAny chooses between one concept and a collection; its null result on failure
      // passes straight through.
      return serializationService.DeserializeAny(stream, format)?.ToList();
   }
}
