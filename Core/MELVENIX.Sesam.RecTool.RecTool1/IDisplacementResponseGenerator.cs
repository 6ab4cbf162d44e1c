/*
 * Declares an asynchronous reconstruction run from a JSON file, with a settable logger and options
 * for parallelism, GPU use and thread count.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace MELVENIX.Sesam.RecTool.RecTool1
{
    public interface IDisplacementResponseGenerator
    {
        ILogger Logger { get; set; }
        Task Reconstruct(string jsonFile, bool parallelizeForEachNode = true, bool allowGpu=false, int numberOfReconstructionThreads = int.MaxValue);
    }
}
