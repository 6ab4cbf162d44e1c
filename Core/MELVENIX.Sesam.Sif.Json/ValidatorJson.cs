/*
 * Checks a JSON file or string against a schema generated from type T; on any error it writes the
 * errors to a text file and throws. The file overload builds both paths and passes them to the
 * string overload. A valid document returns without writing anything.
 */
using MELVENIX.Sesam.SifApi.DataTypes;
using NJsonSchema.NewtonsoftJson.Generation;
using NJsonSchema.Validation;
using System.Collections.Generic;
using System.IO;

namespace MELVENIX.Sesam.Sif.Json;
/// <summary>
/// This class contains the validation logic for Sif JSON files
/// </summary>
public static class ValidatorJson
{
    public static void Validate<T>(string jsonDataLocation, string jsonDataFileName)
    {
        // The name is combined as given, so for folder dir and name model it reads dir/model and
        // reports to dir/model.txt.
        var errorOutputFilePath = Path.Combine(jsonDataLocation, jsonDataFileName);
        if (File.Exists(errorOutputFilePath))
        {
            var jsonString = File.ReadAllText(errorOutputFilePath);
            var fullOutputFilePath = Path.Combine(jsonDataLocation, jsonDataFileName + ".txt");
            var fileHeader = $"Json file: {jsonDataFileName}";
            Validate<T>(jsonString, fileHeader, fullOutputFilePath);
        }
        else
        {
            throw new JsonFileNotFoundException(errorOutputFilePath);
        }
    }

    public static void Validate<T>(string jsonString, string errorFileHeader, string errorOutputPath)
    {
        // Flattening inheritance places base class properties directly in T's schema instead of
        // referencing separate base schemas.
        var settings = new NewtonsoftJsonSchemaGeneratorSettings()
        {
        FlattenInheritanceHierarchy = true
        };
        var schema = NJsonSchema.JsonSchema.FromType<T>(settings);
        ICollection<ValidationError> errors = schema.Validate(jsonString);
        if (errors.Count > 0)
        {
            // The exception is thrown inside the using block, so the writer is disposed and the
            // report flushed before the exception propagates.
            using (var writer = new StreamWriter(errorOutputPath))
            {
                writer.WriteLine();
                foreach(var error in errors)
                {
                    writer.WriteLine(error.ToString());
                }
                throw new JsonValidationException { ErrorOutputFilePath = errorOutputPath };
            }
        }
    }
}
