using MELVENIX.Sesam.Sif.Json;
using PlateGeometry = MELVENIX.Sesam.Sif.Json.Geometry;

namespace Tests.SifJson;

/// <summary>
/// 070's JSON check of a capacity-model file against the schema of its type (NJsonSchema, from the
/// Required attributes), as the ULS and buckling runs read their models.
/// </summary>
public class SifJsonValidationTests
{
    [Fact]
    public void FileMatchingTheTypeIsAcceptedAndAMismatchWritesItsErrorsBesideIt()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            File.WriteAllText(Path.Combine(folder, "good.json"), """{ "Thickness": 0.01, "Length": 2.0, "Width": 1.0 }""");
            new JsonValidator().Validate<PlateGeometry>(folder, "good.json");
            Assert.False(File.Exists(Path.Combine(folder, "good.json.txt")));

            File.WriteAllText(Path.Combine(folder, "bad.json"), """{ "Thickness": "thick", "Length": 2.0 }""");
            var error = Assert.Throws<JsonValidationException>(() => new JsonValidator().Validate<PlateGeometry>(folder, "bad.json"));
            Assert.Equal(Path.Combine(folder, "bad.json.txt"), error.ErrorOutputFilePath);
            var report = File.ReadAllText(error.ErrorOutputFilePath);
            Assert.Contains("Thickness", report);
            Assert.Contains("Width", report);

            Assert.Throws<JsonFileNotFoundException>(() => new JsonValidator().Validate<PlateGeometry>(folder, "missing.json"));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
