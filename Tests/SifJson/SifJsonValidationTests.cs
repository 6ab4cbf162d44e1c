/*
 * Checks two ways a capacity-model JSON file is read: JsonValidator.Validate against the schema of
 * a given type, and UlsCapacityModelHelper.LoadUlsCapacityModel over an EntSGCMn written with
 * System.Text.Json. Each test writes its files into a fresh temporary folder and deletes that
 * folder in a finally block, so a failing assertion still leaves no files behind.
 */
using System.Text.Json;
using MELVENIX.Sesam.Core.Sestra;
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
            // A valid file leaves no report; the test expects the '.json.txt' file beside the
            // input only on a mismatch.
            Assert.False(File.Exists(Path.Combine(folder, "good.json.txt")));

            // Two errors at once: Thickness holds a string where a number belongs and Width is
            // absent, and the report must name both.
            File.WriteAllText(Path.Combine(folder, "bad.json"), """{ "Thickness": "thick", "Length": 2.0 }""");
            var error = Assert.Throws<JsonValidationException>(() => new JsonValidator().Validate<PlateGeometry>(folder, "bad.json"));
            Assert.Equal(Path.Combine(folder, "bad.json.txt"), error.ErrorOutputFilePath);
            var report = File.ReadAllText(error.ErrorOutputFilePath);
            Assert.Contains("Thickness", report);
            Assert.Contains("Width", report);

            // A file that does not exist raises its own exception type, not a validation error.
            Assert.Throws<JsonFileNotFoundException>(() => new JsonValidator().Validate<PlateGeometry>(folder, "missing.json"));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void CapacityModelWrittenAsJsonIsReadBackByTheUlsLoader()
    {
        var model = new EntSGCMn
        {
            Id = 7, Name = "Deck panel", Type = EntCapacityModelType.SCM2, SimplifiedCheck = false,
            Plates =
            [
                new EntPlate { Id = 1, Name = "P1", Type = EntEntityType.Plate, PDir = 2e4, FiniteElements = [11, 12],
                    Material = new Material { E = 2.1e11, fy = 355e6, GammaM = 1.15, PoissonRatio = 0.3 },
                    Geometry = new PlateGeometry { Thickness = 0.012, Length = 3.0, Width = 0.8 } },
                new EntPlate { Id = 2, Name = "P2", Type = EntEntityType.Plate, FiniteElements = [12, 13],
                    Material = new Material { E = 2.1e11, fy = 355e6, GammaM = 1.15, PoissonRatio = 0.3 },
                    Geometry = new PlateGeometry { Thickness = 0.010, Length = 3.0, Width = 0.8 } },
            ],
            Stiffeners = [], Connections = [],
        };
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "scm.json");
        try
        {
            // The model is written with the System.Text.Json defaults, and the test relies on the
            // loader accepting exactly that form.
            File.WriteAllText(file, JsonSerializer.Serialize(model));

            var (read, error) = UlsCapacityModelHelper.LoadUlsCapacityModel(file);

            Assert.Equal(string.Empty, error);
            // The read model is a new object, so this equality holds only if the model type
            // compares by content.
            Assert.Equal(model, read);
            Assert.Equal(0.012, read.Plates[0].Geometry.Thickness);
            // The plates share element 12, so the external elements are expected once each and in
            // ascending order: 11, 12, 13.
            Assert.Equal([11, 12, 13], read.GetExternalElements());
        }
        finally
        {
            // Path.GetDirectoryName gives the temporary folder made for the file, so the whole
            // folder is removed.
            Directory.Delete(Path.GetDirectoryName(file)!, true);
        }
    }
}
