/*
 * Contract for reading computed displacements in two ways: one element's history over a time
 * window, or many elements for one result case. Each result is paired with its Rdresref record. It
 * also reports temporary file size and removes those files.
 */
using MELVENIX.Sesam.SifApi.DataTypes;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Sestra
{
    public interface IDisplacementResultSource
    {
        int GetNumberOfTimeSteps();
        IEnumerable<int> GetResultCases(double timeStart, double timeEnd);
        IEnumerable<(Rdresref, List<INodeDisplacement>)> GetElementDisplacementHistory(int internalElementId, double timeStart, double timeEnd);
        (Rdresref, IEnumerable<(int, List<INodeDisplacement>)>) GetElementDisplacements(int resultCase, IEnumerable<int> elementsInternal);

        long GetTemporaryFileSizeBytes();

        void CleanUpFiles();
    }
}
