/*
 * Exposes a top-level super-element number; opens or locates elements by number.
 */
namespace GALDALOR.Sesam.Commons.IO;

public interface ISuperElementProvider
{
    int TopLevelSuperElementNumber { get; }

    Stream OpenElement(int superElementNumber);

    string GetLocation(int superElementNumber);
}
