/*
 * Copies a Sesam model into a new submodel limited to the given element sets, then exports it as
 * SIF/FEM or SIN depending on the output file's extension. It loads the original model through a
 * reader in a fresh GUID-named folder and creates every table-of-contents entry in a submodel
 * writer. It then streams each record across as text or data and writes or copies the result.
 * Afterwards the temporary SIN file and the folder are deleted.
 */
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.IO;

namespace MELVENIX.Sesam.SifApi.IO;

public class SubmodelLibrary
{
    public static void CreateSubModel(string originalModelFile, string outputFile, List<string> sets)
    {
        int[] indexMap = null;

        // Lower-cased so that ".SIF" or ".Fem" also match. Any other extension produces no output
        // file and no message.
        var extension = new FileInfo(outputFile).Extension.ToLowerInvariant();

        // This is a relative path, so the folder is created under the current working directory,
        // not the temp folder.
        var newSesamModelFolder = Guid.NewGuid().ToString();
        System.IO.Directory.CreateDirectory(newSesamModelFolder);
        using (var reader = SesamDataFactory.CreateReader(newSesamModelFolder, originalModelFile))
        {
            reader.CreateModel();
            var newSesamFileName = Guid.NewGuid().ToString() + ".SIN";
            using (var writer = SesamDataFactory.CreateSubModelWriterFromElementSets(newSesamFileName, originalModelFile, sets))
            {
                foreach (var toc in reader.GetToc())
                {
                    // Names are upper-cased and padded to eight characters, so "date" becomes
                    // "DATE    ", the form compared below.
                    var us = toc.Value.Name.ToUpperInvariant().PadRight(8);
                    var tabDim = reader.GetTabDimensions(us);
                    // With dimensions, the table uses them and passes the first dimension as the
                    // last argument. Otherwise a one-dimensional table sized by the record count
                    // is made, and names with no records get no table.
                    if (tabDim.Length > 0)
                    writer.CreateTab(us, tabDim, tabDim[0]);
                    else
                    {
                        var count = reader.GetCount(us);
                        if (count > 0)
                        writer.CreateTab(us, new long[]{count}, count);
                    }
                    reader.SetFirstTimeReadAll(us);
                    var endReached = false;
                    while (!endReached)
                    {
                        // The loop ends only when ReadAll sets endReached through its out
                        // argument.
                        var row = reader.ReadAll(us, 10000, out endReached);
                        foreach (var d in row)
                        {
                            CoreDefinitions.GetIndexToIndexInfo(us, out indexMap);
                            // Derives the record's address from its data via the name's index map;
                            // only the first element is used, as the text identifier.
                            var address = CoreDefinitions.GetIndexInfo(d.Data, indexMap);
                            var us2 = us.ToUpperInvariant().PadRight(8);
                            // DATE records and basic or TD text types are written as text lists;
                            // all other records are written as raw data.
                            if (us2 == "DATE    " || CoreDefinitions.IsSifBasicTextDataType(us) || CoreDefinitions.IsSifTdTextDataType(us))
                                writer.WriteText(d.Ident, address[0], d.TextList);
                            else
                                writer.Write(us, d.Data);
                        }
                    }
                }
                // Runs inside the writer's using block; a failure is only printed to the console,
                // and the method carries on.
                if (extension == ".sif" || extension == ".fem") {
                    try { writer.WriteSifFile(outputFile); }
                    catch (Exception) { Console.WriteLine("ERROR: Unable to export SIF/FEM File. Please check that " + outputFile + " is not locked and try again."); }
                }
            }
            // Runs after the writer's using block ends. Overwrite replaces an existing output
            // file.
            if (extension == ".sin") {
                try { System.IO.File.Copy(newSesamFileName, outputFile, overwrite: true); }
                catch (Exception) { Console.WriteLine("ERROR: Unable to export SIN File. Please check that " + outputFile + " is not locked and try again."); }
            }
            // Runs for every extension, so the copied SIN file is removed too; the reader is still
            // open here.
            System.IO.File.Delete(newSesamFileName);
        }

        // Runs after the reader is disposed and removes the folder together with any contents.
        System.IO.Directory.Delete(newSesamModelFolder,recursive: true);
    }
}
