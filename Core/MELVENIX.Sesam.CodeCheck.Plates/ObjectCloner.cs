using Newtonsoft.Json;

namespace MELVENIX.Sesam.CodeCheck.Plates
{
    /// <summary>
    /// Class ObjectCloner.
    /// </summary>
    public class ObjectCloner
    {
        /// <summary>
        /// Clones the specified source.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">The source.</param>
        /// <returns>T.</returns>
        public static T Clone<T>(T source)
        {
            // The copy is a round trip through JSON, so only members that Newtonsoft.Json
            // serializes survive; anything it skips comes back at its default value.
            var serialized = JsonConvert.SerializeObject(source);
            // The result is a new object graph that shares no references with the source.
            return JsonConvert.DeserializeObject<T>(serialized);
        }

    }

}
