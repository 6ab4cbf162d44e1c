/*
 * Target for deserializing JSON messages posted by the analytics web page, mapping its lowercase
 * action and preference keys onto these two properties.
 */
using System.Text.Json.Serialization;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    // For handling messages from the website
    public class DataCollectionMessage
    {
        [JsonPropertyName("action")]
        public string Action { get; set; }

        [JsonPropertyName("preference")]
        public string Preference { get; set; }
    }
}
