/*
 * Chooses the model file administrator for a file type. SIN files get a SinModelFileAdministrator
 * with a final argument of 0, whatever maxNumberOfSetsInBuffer is. Other types get a sequential
 * administrator from CreateNew or a bucket-backed SifModelFileAdministrator from Create.
 */
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.Decoder
{
  public static class SifModelFileAdministratorFactory
  {
    public static ISifModelFileAdministrator CreateNew(string userFolder, IUserDataTypes userDataTypes, IBucketIndexAdministrator bucketIndexAdministration, int ihref, SifFileType modelFileType, int maxNumberOfSetsInBuffer)
    {
      if (modelFileType == SifFileType.SIN)
      {
        return new SinModelFileAdministrator(userFolder, userDataTypes, bucketIndexAdministration, ihref, 0);
      }
      else
      {
        // The sequential variant is built without the bucket index administration.
        return new SifSequentialModelFileAdministrator(userFolder, userDataTypes, ihref, maxNumberOfSetsInBuffer);
      }
    }

    public static ISifModelFileAdministrator Create(string userFolder, IUserDataTypes userDataTypes, IBucketIndexAdministrator bucketIndexAdministration, int ihref, SifFileType modelFileType, int maxNumberOfSetsInBuffer)
    {
      if (modelFileType == SifFileType.SIN)
      {
        return new SinModelFileAdministrator(userFolder, userDataTypes, bucketIndexAdministration, ihref, 0);
      }
      else
      {
        return new SifModelFileAdministrator(userFolder, userDataTypes, bucketIndexAdministration, ihref, maxNumberOfSetsInBuffer);
      }
    }
  }
}
