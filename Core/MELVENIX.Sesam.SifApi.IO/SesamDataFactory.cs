/*
 * Builds readers, writers and the SifInput wrapper by delegating to the Sif decoder factories. The
 * overloads without a folder use the current user's temp path as the working folder. Readers come
 * from SifDataReaderFactory.CreateAutoSinBacking. Writers come from SifFileWriterAdapterFactory,
 * either for a whole model or for a submodel picked by element set names or by internal element
 * numbers.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Sif.Decoder;
using System.Collections.Generic;
using System.IO;

namespace MELVENIX.Sesam.SifApi.IO;

public static class SesamDataFactory
{
    public static ISifInput CreateSifInput(string modelName)
    {
        var userTempFolder = Path.GetTempPath();
        return new SifInput(userTempFolder, modelName);
    }

    public static ISifDataReader CreateReader(string modelName)
    {
        var userTempFolder = Path.GetTempPath();
        return CreateReader(userTempFolder, modelName);
    }

    public static ISifDataReader CreateReader(string userTempFolder, string modelName)
    {
        // The boolean argument is always false and the out result is discarded, so callers get
        // only the reader.
        return SifDataReaderFactory.CreateAutoSinBacking(userTempFolder, modelName, false, out _);
    }

    public static ISifDataWriter CreateWriter(string sinFileName)
    {
        return SifFileWriterAdapterFactory.Create(sinFileName);
    }

    public static ISifDataWriter CreateSubModelWriterFromElementSets(string sinFileName, string originalModelFileName, List<string> elementSets)
    {
        return SifFileWriterAdapterFactory.CreateSubModel(sinFileName, originalModelFileName, elementSets);
    }

    /// <summary>
    /// This overload takes internal element numbers, where the one above takes set names; both go
    /// to the CreateSubModel overloads.
    /// </summary>
    public static ISifDataWriter CreateSubModelWriterFromListOfElements(string sinFileName, string originalModelFileName, List<int> subModelInternalElementNumbers)
    {
        return SifFileWriterAdapterFactory.CreateSubModel(sinFileName, originalModelFileName, subModelInternalElementNumbers);
    }
}
