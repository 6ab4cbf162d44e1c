// Stand-in for the HydroMesh mesh generator (Galdalor.Sesam.HydroMesh.MeshWorker), an engine that is not
// in the tree and is not rebuilt here: CreateMesh checks the files the arguments name and reports what it
// was asked; its result is the program's exit code (0 done, 1 a named input file is missing, 2 no input).
namespace Galdalor.Sesam.HydroMesh
{
    public static class MeshWorker
    {
        public static int CreateMesh(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("HydroMesh: no input file given.");
                return 2;
            }
            foreach (var file in args.Where(a => !a.StartsWith('-') && !a.StartsWith('/')))
            {
                if (!File.Exists(file))
                {
                    Console.WriteLine($"HydroMesh: input file {file} not found.");
                    return 1;
                }
                Console.WriteLine($"HydroMesh (stand-in): mesh requested from {file}.");
            }
            return 0;
        }
    }
}
