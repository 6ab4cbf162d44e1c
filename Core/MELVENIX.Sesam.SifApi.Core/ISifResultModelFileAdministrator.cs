/*
 * Extends the model file administrator with result writing. Data types are added by name,
 * hierarchy reference and index with double arrays, in three variants. It also gives access to a
 * bucket file administrator per data type and has a Complete step.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    public interface ISifResultModelFileAdministrator : ISifModelFileAdministrator
    {
        ISifBucketFileAdministrator GetBucketFileAdministrator(string dataTypeName);
        void AddDataType(string dataTypeName, int hierarchyRef, ISifIndex id, double[] data);
        void AddDataTypeForOneBucketOnly(string dataTypeName, int hierarchyRef, ISifIndex id, double[] data);
        void AddDataTypeForLinkedDataWithRepeatedIndex(string dataTypeName, int hierarchyRef, ISifIndex id, double[] data);
        void Complete();
    }
}
