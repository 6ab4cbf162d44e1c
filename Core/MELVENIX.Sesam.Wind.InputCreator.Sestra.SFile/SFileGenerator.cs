/*
 * Builds an S-file model from the selected load cards and writes it to the output path, returning
 * the result of SFileWriter.WriteSFile. The LOHI content is read from the source S-file. The time
 * points and the load count come only from the first load case in the list.
 */
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Wind.NewDataMerger.Cards;

namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.SFile
{
    public class SFileGenerator
    {
        public bool GenerateSFile<TLoads>(List<TLoads> selectedLoads, string wajacSourceSFile, string outputSFile) where TLoads : ILoadCard{
            var sFileModel = GetFullSpecification(selectedLoads, wajacSourceSFile);
            return SFileWriter.WriteSFile(outputSFile, sFileModel);
        }

        internal SFileModel GetFullSpecification<T>(List<T> selectedLoadCards, string inputWajacSFilePath) where T : ILoadCard
        {
            var lohiContents = SFileReader.ReadCommandContent(inputWajacSFilePath, "LOHI");
            return new SFileModel
            {
                TimeSpecification = GetTimeSpecification(selectedLoadCards),
                LoadsSpecification = GetLoadsSpecification(selectedLoadCards),
                LohiCommandContent = lohiContents
            };
        }

        internal TimeSpecification GetTimeSpecification<T>(List<T> loads) where T : ILoadCard
        {
            // GroupBy keeps first-appearance order, so this takes the first load case in the list
            // and its time points in list order, with repeats kept. An empty list makes First
            // throw InvalidOperationException.
            var distinctTimes = loads.GroupBy(l => l.LoadCaseNumber).First()
                .Select(l => l.TimePointInSeconds).ToArray();

            return TimeSpecification.Create(distinctTimes);
        }

        internal LoadsSpecification GetLoadsSpecification<T>(List<T> loads) where T : ILoadCard =>
            new(loads.GroupBy(l => l.LoadCaseNumber).First().Count());
    }
}
