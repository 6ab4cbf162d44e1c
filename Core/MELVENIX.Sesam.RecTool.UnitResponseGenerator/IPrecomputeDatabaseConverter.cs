using System.Threading.Tasks;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    /// <summary>
    /// Converts precomputed SIN databases (one file, or the files a wildcard matches) to another format in an output folder.
    /// </summary>
    public interface IPrecomputeDatabaseConverter
    {
        Task Convert(string inputFileOrWildcard, string outputFolder, string fileFormat);
    }
}
