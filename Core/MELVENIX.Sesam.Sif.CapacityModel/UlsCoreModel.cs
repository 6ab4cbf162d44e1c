using MELVENIX.Sesam.Sif.FiniteElement.Model;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  /// <summary>
  /// UlsCoreModel creator of analysis model in the ULS engines.
  /// </summary>
  public static class UlsCoreModel
  {
    /// <summary>
    /// Get analysis model.
    /// </summary>
    /// <param name="caller">Name of the calling method.</param>
    /// <param name="location">Folder holding analysis model.</param>
    /// <param name="fileName">File name holding analysis model.</param>
    /// <param name="outputFolder">Folder for output i.e. intermediate model files.</param>
    /// <returns>Analysis model interface. </returns>
    /// <exception cref="SesamCoreUlsCapacityModelException">Thrown if model cannot be built.</exception>
    public static IFiniteElementModel Get(
        string caller,
        string location,
        string fileName,
        string outputFolder
        )
    {
      // Intermediate model files are written to outputFolder, not to the input location.
      IFiniteElementModel model = FiniteElementModelFactory.Create(outputFolder, 512);
      // The full path is built from location and fileName.
      int status = model.CreateModel(
                               System.IO.Path.Combine(location, fileName),
                               true
                               );
      // Only status 0 means success; any other status throws and no model is returned.
      if (status == 0)
      {
        return model;
      }
      else
      {
        // The message gives the trimmed caller, file name and location, which helps to find a
        // wrong path.
        throw new SesamCoreUlsCapacityModelException(caller.Trim().ToString(CultureInfo.InvariantCulture)
                                                    +
                                                    ".UlsCoreModel -- Cannot create model from file: "
                                                    + fileName.Trim().ToString(CultureInfo.InvariantCulture)
                                                    + ", at location: "
                                                    + location.Trim().ToString(CultureInfo.InvariantCulture)
                                                    );

      }
    }
  }
}
