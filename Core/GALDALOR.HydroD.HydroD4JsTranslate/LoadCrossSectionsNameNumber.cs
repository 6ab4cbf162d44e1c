/*
 * Pairs a load cross-section name with its number, which stays 0 until set.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate;

public class LoadCrossSectionsNameNumber
{
    public string LoadCrossSectionsName { get; set; }
    public int LoadCrossSectionsNumber { get; set; }

    public LoadCrossSectionsNameNumber(string loadCrossSectionsName)
    {
        LoadCrossSectionsName = loadCrossSectionsName;
    }
}
