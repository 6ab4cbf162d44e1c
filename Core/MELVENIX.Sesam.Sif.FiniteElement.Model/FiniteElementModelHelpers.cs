/*
 * Static helpers that open a finite element model from a SIF file and split a data count into
 * whole blocks plus a remainder. GetFiniteElementModel builds a model through
 * FiniteElementModelFactory, loads the combined path, and either returns the model or throws with
 * the diagnostic code. The two element-result lookups forward to FiniteElementExternalHelpers with
 * the model's CoreModel.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;
using System;
using System.Globalization;
using System.IO;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model;

public static class FiniteElementModelHelpers
{
    /*! 
     * <summary>
     * GetFiniteElementModel
     * </summary>
     * <param name="location">SIF directory</param>
     * <param name="fileName">SIF file name</param>
     * <param name="workFolder">Directory for sort files</param>
     */
    public static IFiniteElementModel GetFiniteElementModel(string location, string fileName, string workFolder)
    {
        // Caches at most 512 data items, half the factory default of 1024.
        IFiniteElementModel fem = FiniteElementModelFactory.Create(workFolder, 512);
        int bad = fem.CreateModel(Path.Combine(location, fileName), true);
        // CreateModel reports success as 0; any other value is a diagnostic code, which goes into
        // the exception message as invariant-culture digits.
        if (bad == 0)
        {
            return fem;
        }
        throw new ApplicationException("FiniteElementModelHelpers.GetFiniteElementModel -- Diagnostic = " + bad.ToString(CultureInfo.InvariantCulture));
    }

    /*!
    * \brief
    * Get number of blocks
    */
    public static int GetNumberOfBlocks(int numberOfDataTypes, int maxNumberOfDataInMemory)
    {
        // Integer division drops the partial block: 2500 items at 1024 per block give 2 blocks. A
        // block size of zero throws DivideByZeroException.
        return numberOfDataTypes / maxNumberOfDataInMemory;
    }

    /*!
     * \brief
     * Get number left after reading all blocks.
     */
    public static int GetNumberOfEntriesLeft(int numberOfDataTypes, int maxNumberOfDataInMemory)
    {
        // Pairs with GetNumberOfBlocks: 2500 % 1024 = 452 items remain after the 2 full blocks.
        return numberOfDataTypes % maxNumberOfDataInMemory;
    }

    public static IElementStressResultSpecification GetFiniteElementResultSpecification(int elementNumber, int resultCaseId, IFiniteElementModel finiteElementModel)
    {
        return FiniteElementExternalHelpers.GetFiniteElementResultSpecification(elementNumber, resultCaseId, finiteElementModel.CoreModel);
    }

    public static Rvstress GetFiniteElementStressesComplete(int elementNumber, int resultCaseId, bool complex, IFiniteElementModel finiteElementModel)
    {
        return FiniteElementExternalHelpers.GetFiniteElementStressesComplete(elementNumber, resultCaseId, complex, finiteElementModel.CoreModel);
    }
}
