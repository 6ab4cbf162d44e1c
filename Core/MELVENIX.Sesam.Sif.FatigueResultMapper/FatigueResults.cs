using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.FatigueResultMapper {
    /// <summary>
    /// <inheritdoc cref="IFatigueResults" />
    /// </summary>
    internal class FatigueResults : IFatigueResults {

        /// <summary>
        /// Creates the result mapper and reads the model
        /// </summary>
        /// <param name="modelFile">Model file name</param>
        /// <param name="userFolder">User folder</param>
        public FatigueResults(string modelFile, string userFolder) {
            // The model is read here in the constructor, so any failure in CreateModel happens
            // while the object is being built.
            _resultMapper = FatigueResultMapperFactory.Create();
            _resultMapper.CreateModel(modelFile, userFolder);
        }

        /// <summary>
        /// <inheritdoc cref="IFatigueResults.GetListOfFatigueDamage" />
        /// </summary>
        /// <returns></returns>
        public SortedDictionary<int, IFatigueDamage> GetListOfFatigueDamage() {
            // Each call forwards to the mapper that was built once in the constructor; the
            // dictionary is ordered by its integer key.
            return _resultMapper.GetListOfFatigueDamage();
        }

        private readonly IFatigueResultMapper _resultMapper;
    }

    /// <summary>
    /// Factory for creating ```FatigueResults```
    /// </summary>
    public static class FatigueResultsFactory {

        /// <summary>
        /// Creates an instance of ```IFatigueResults```
        /// </summary>
        /// <param name="modelFile">Model file name</param>
        /// <param name="userFolder">User folder</param>
        /// <returns></returns>
        public static IFatigueResults Create(string modelFile, string userFolder) {
            return new FatigueResults(modelFile, userFolder);
        }

    }
}
