using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FatigueResultMapper
{
    /// <summary>
    /// Reads the fatigue result cards of a result file and answers for them by SIF index.
    /// </summary>
    public interface IFatigueResultMapper
    {
        void Close();
        void CreateModel(string modelFile, string userFolder);
        SortedDictionary<int, IFatigueDamage> GetListOfFatigueDamage();
        IPositionEntry GetFatigueDamageElementResultPosition(ISifIndex sifIndex);
        List<IPositionEntry> GetFatigueDamageElementResultListOfPositions(ISifIndex sifIndex);
        List<Rvfatprp> GetElementFatigueDamageProperties();
        List<Rvfatprp> GetMemberFatigueDamageProperties();
        Rvfatprp GetFatigueDamageProperty(ISifIndex sifIndex);
        List<Rdfatdmg> GetFatigueDamageResultProperties();
        Rdfatdmg GetFatigueDamageResultProperty(ISifIndex sifIndex);
        List<Rvfatdam> GetElementFatigueDamageResults();
        Rvfatdam GetElementFatigueDamageResult(ISifIndex sifIndex);
        List<Rvfatdmg> GetMemberFatigueDamageResults();
        Rvfatdmg GetMemberFatigueDamageResult(ISifIndex sifIndex);
        List<Rvsncurv> GetAllSnCurveDataValues();
        Rvsncurv GetSnCurveDataValues(ISifIndex sifIndex);
        Tdfatdam GetFatigueDamageNameDefinitionData(ISifIndex sifIndex);
        List<string> GetAllSnCurveNameDescriptions();
        string GetSnCurveNameDescription(ISifIndex sifIndex);
        List<int> ElementIdentifiers();
        List<int> ElementTypes();
        List<int> MemberIdentifiers();
        List<int> FatigueCheckTypes();
        List<int> FatiguePropertyIds();
        List<int> ResultCaseIdentifiers();
    }

    /// <summary>
    /// The fatigue damage of a result file, by element.
    /// </summary>
    public interface IFatigueResults
    {
        SortedDictionary<int, IFatigueDamage> GetListOfFatigueDamage();
    }

    /// <summary>
    /// Merges the fatigue results of the dynamic and the static load cases into one file.
    /// </summary>
    public interface IFatigueResultMerger
    {
        /// <returns>Status code of the merging, where 0 is success</returns>
        int Merge(string dynamicResultFileName, string staticResultFileName, string mergedFile);
    }
}
