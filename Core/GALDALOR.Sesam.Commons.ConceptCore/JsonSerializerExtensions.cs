/*
 * Registers text converters on a JSON serializer so quantities, colors, vectors, 3D points and
 * directions, and references are written as culture-invariant strings and read back from them,
 * each call pairing a writer with a reader for one type.
 */
using System;
using System.Globalization;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.Quantities;
using QuantityTypes;
using Vector3D = OBBEBEX.One.Geometry.Vector3D;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public static class JsonSerializerExtensions
    {
        public static void RegisterCommonConverters(this IJsonSerializer serializationService)
        {
            // The round-trip "R" format with the invariant culture lets the reader below parse the
            // same value on any locale.
            serializationService.RegisterConverter<IQuantity>(q => q.ToString("R", CultureInfo.InvariantCulture), (objectType, s) =>
            {
                // objectType is the concrete type being read, so the value is parsed into that
                // quantity type; unparsable text throws instead of yielding null.
                if (UnitProvider.Default.TryParse(objectType, s, CultureInfo.InvariantCulture, out var quantity))
                {
                    return quantity;
                }
                throw new FormatException($"Invalid format for {objectType}: {s}");
            });
            serializationService.RegisterConverter<Color>(c => c.ToHexString(), Color.Parse);

            serializationService.RegisterConverter<Vector>(c => c.ToString(CultureInfo.InvariantCulture),
                s => Vector.Parse(s, CultureInfo.InvariantCulture));

            serializationService.RegisterConverter<Vector3D>(c => c.ToString(null, CultureInfo.InvariantCulture),
                s => Vector3D.Parse(s, CultureInfo.InvariantCulture));

            serializationService.RegisterConverter<Direction3D>(c => c.ToString(null, CultureInfo.InvariantCulture),
                s => Direction3D.Parse(s, CultureInfo.InvariantCulture));

            serializationService.RegisterConverter<Position3D>(c => c.ToString(null, CultureInfo.InvariantCulture),
                s => Position3D.Parse(s, CultureInfo.InvariantCulture));


            // A null reference is written as null; otherwise only its Guid Id is stored.
            serializationService.RegisterConverter<IReference>(c => c?.Id.ToString(), (type, s) =>
            {
                // The concrete reference type needs a constructor taking one string; Guid.Parse
                // then sets Id and throws on non-GUID text.
                var reference =  (IReference)Activator.CreateInstance(type, s);
                reference.Id = Guid.Parse(s);
                return reference;
            });
        }
    }
}
