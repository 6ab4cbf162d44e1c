/*
 * FileNotFoundException whose message is prefixed to the given path and whose FileName is that
 * path.
 */
namespace MELVENIX.Sesam.Sif.Json;

public class JsonFileNotFoundException : FileNotFoundException
{
    public JsonFileNotFoundException(string filePath) : base("Json data not found: " + filePath, filePath)
    {
    }
}
