using App = MELVENIX.Sesam.SifApi.AnalysisModel;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model;

/// <summary>
/// Static entry point that hides the concrete model type behind App.IFiniteElementModel; callers
/// get a fresh, unloaded model each time.
/// </summary>
public static class FiniteElementModelFactory
{
    /*!
     * <summary>
     * Create an instance of the IFiniteElementModel interface implementation.
     * </summary>
     * <param name="userFolder">User dir</param>
     * <param name="maxNumberOfDataInMemory">Max numbers of data to cach in memery. For data requests using 'From' and 'To' a reduced number of the data will be cached</param>
     */
    public static App.IFiniteElementModel Create(string userFolder, int maxNumberOfDataInMemory = 1024)
    {
        return new FiniteElementModel(userFolder, maxNumberOfDataInMemory);
    }
}
