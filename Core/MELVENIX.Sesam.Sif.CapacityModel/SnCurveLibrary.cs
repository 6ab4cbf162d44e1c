using System;
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public class SnCurveLibrary : ISnCurveLibrary
{
    /// <summary>
    /// Reads standard S-N curve specifications from the EngineDefinedSnCurves.txt file in the
    /// specified directory.
    /// </summary>
    /// <param name="snCurveFolder">Source folder for standard S-N-curve files.</param>
    /// <param name="unitAdapter">Adapter for engineering quantitites.</param>
    /// <param name="writeSnCurveList">If true, a file with all S-N-curves made out of the spec files will be written to the source folder.</param>
    /// <exception cref="System.ApplicationException"></exception>
    public SnCurveLibrary(string snCurveFolder, IUnitAdapter unitAdapter, bool writeSnCurveList = false)
    {
        ISnCurveSpecificationCreator snCurveSpecificationCreator;
        // The stream is closed once the creator is built, so the creator must read all data during
        // creation.
        using (var snCurveStream = File.OpenRead(Path.Combine(snCurveFolder, "EngineDefinedSnCurves.txt")))
        {
            snCurveSpecificationCreator = SnCurveSpecificationCreatorFactory.Create(snCurveStream, unitAdapter);
        }
        this.SnCurveSpecifications = snCurveSpecificationCreator.SnCurveSpecificationsSorted;

        if (writeSnCurveList)
        {
            // The list is written as table rows, one line per curve, of the form "institution &
            // name \\".
            using (var fileStream = new StreamWriter(new FileInfo(Path.Combine(snCurveFolder,
                                                                               "WriteSnCurveListOnSimpleForm.tex"
                                                                              )
                                                                 ).FullName))
            {
                foreach (var element in SnCurveSpecifications)
                {
                    foreach (var theValue in element.Value)
                    {
                        fileStream.WriteLine(element.Key + " & " + theValue.Key + " \\\\");
                    }
                }
                fileStream.Flush();
            }
        }
    }

    /// <summary>
    /// All S-N curves given in the input <paramref name="snCurveFiles"/> will be considered to
    /// define the source S-N curve defintions.
    /// If the same Institution-name-pair appear in several input files, then the FIRST of these pairs
    /// will be used in the resulting dictionary.
    /// </summary>
    /// <param name="snCurveFiles">List of S-N-curve input files.</param>
    /// <param name="unitAdapter">Adapter for engineering quantitites.</param>
    /// <param name="writeSnCurveListToCWD">If true, a file with all S-N-curves made out of the spec files will be written to the current working directory.</param>
    /// <exception cref="System.ApplicationException"></exception>
    public SnCurveLibrary(List<string> snCurveFiles, IUnitAdapter unitAdapter, bool writeSnCurveListToCWD = false)
    {
        // With no input files the library stays empty and every lookup throws.
        this.SnCurveSpecifications = [];
        if (snCurveFiles.Count > 0)
        {
            ISnCurveSpecificationCreator theCreator;
            using (var theStream = File.OpenRead(snCurveFiles[0]))
            {
                theCreator = SnCurveSpecificationCreatorFactory.Create(theStream, unitAdapter);
            }
            this.SnCurveSpecifications = theCreator.SnCurveSpecificationsSorted;
            // Due to the assignment of the returned member a new creator must be created
            for (int i = 1; i < snCurveFiles.Count; ++i)
            {
                using (var theStream = File.OpenRead(snCurveFiles[i]))
                {
                    theCreator = SnCurveSpecificationCreatorFactory.Create(theStream, unitAdapter);
                }
                foreach (var element in theCreator.SnCurveSpecificationsSorted)
                {
                    // Institution-name pairs already present are skipped, so the first file that
                    // defines a pair keeps its curve; new names under an institution in later
                    // files are merged in.
                    if (!this.SnCurveSpecifications.TryGetValue(element.Key, out var existingCurves))
                    {
                        this.SnCurveSpecifications.Add(element.Key, element.Value);
                    }
                    else
                    {
                        foreach (var curve in element.Value)
                        {
                            if (!existingCurves.ContainsKey(curve.Key))
                            {
                                existingCurves.Add(curve.Key, curve.Value);
                            }
                        }
                    }
                }
            }
        }
        if (writeSnCurveListToCWD)
        {
            // This path is relative, so the file goes to the current working directory.
            using (var fileStream = new StreamWriter("WriteSnCurveListOnSimpleForm.tex"))
            {
                foreach (var element in SnCurveSpecifications)
                {
                    foreach (var theValue in element.Value)
                    {
                        fileStream.WriteLine(element.Key + " & " + theValue.Key + " \\\\");
                    }
                }
                fileStream.Flush();
            }
        }
    }

    public ISnCurveSpecification GetSnCurveSpecification(string institution, string name)
    {
        // Both keys are trimmed before lookup, so surrounding blanks in the input are ignored.
        if (SnCurveSpecifications.TryGetValue(institution.Trim(), out var foundSnCurveList))
        {
            if (foundSnCurveList.TryGetValue(name.Trim(), out var foundSnCurve))
            {
                return foundSnCurve;
            }
            throw new System.ApplicationException(
                "SnCurveLibrary.GetSnCurveSpecification - Not valid SN-Curve name = " + name);
        }
        throw new System.ApplicationException(
            "SnCurveLibrary.GetSnCurveSpecification - Not valid institution name = " + institution);
    }

    public SortedDictionary<String, SortedDictionary<String, ISnCurveSpecification>>
        SnCurveSpecifications { get; }

}
