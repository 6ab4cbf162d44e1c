/*
 * Maps super element numbers to FEM file paths. The constructor splits the starting path once into
 * directory, prefix and top-level number, and each lookup rebuilds a path from those parts with a
 * different number.
 */
using System.IO;

namespace GALDALOR.Sesam.Commons.IO.NET;

public class SuperElementProvider : ISuperElementProvider
{
    private readonly string directory;
    private readonly int rootElementNumber;
    private readonly string prefix;

    public SuperElementProvider(string path)
    {
        // The split's success flag is ignored, so a name that does not match the FEM pattern
        // leaves a null prefix and a top-level number of 0.
        FemHelper.SplitFemPath(path, out directory, out prefix, out rootElementNumber);
    }

    public int TopLevelSuperElementNumber
    {
        get { return rootElementNumber; }
    }

    public Stream OpenElement(int superElementNumber)
    {
        return File.OpenRead(FemHelper.CreatePath(directory, prefix, superElementNumber));
    }

    public string GetLocation(int superElementNumber)
    {
        return FemHelper.CreatePath(directory, prefix, superElementNumber);
    }
}
