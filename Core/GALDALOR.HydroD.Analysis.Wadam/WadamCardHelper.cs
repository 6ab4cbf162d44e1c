namespace GALDALOR.HydroD.Analysis.Wadam;

/// <summary>Numbering of the elements and nodes written to the Wadam input file.</summary>
public static class WadamCardHelper
{
    /// <summary>
    /// The lowest number from <paramref name="firstNumber"/> upward that is not in
    /// <paramref name="usedNumbers"/>; the caller claims it by adding it to the set.
    /// </summary>
    public static int GetNextFreeNumber(ISet<int> usedNumbers, int firstNumber)
    {
        int number = firstNumber;
        while (usedNumbers.Contains(number))
        {
            number++;
        }

        return number;
    }
}
