/*
 * Runs mesh creation on the command-line arguments between opening and closing the log, and
 * returns its result as the process exit code.
 */
using Galdalor.Sesam.HydroMesh.IO;

namespace HydroMesh
{
    public class Program
    {
        public static int Main(string[] args)
        {
            SesamLog.InitializeLog();
            int result = Galdalor.Sesam.HydroMesh.MeshWorker.CreateMesh(args);
            SesamLog.Current.CloseLog();
            return result;
        }
    }
}
