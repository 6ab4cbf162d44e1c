/*
 * Loads a model through a SIF reader, copies every table into a temporary writer, and saves the
 * result as a .SIF file next to the input file. Tables are all created first with their indices
 * and counts, then filled batch by batch. The temporary file is deleted afterwards, and the path
 * of the saved file is returned.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.IO;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace MELVENIX.Sesam.Vtfx;

public class SinToFemConverter
{
    public static string Convert(string  tempDirectory, string sinModelFilePath)
    {
        // The output keeps the input's folder and base name with a .SIF extension, e.g. model.SIN
        // becomes model.SIF beside it.
        string vtfxPath = Path.Combine(Path.GetDirectoryName(sinModelFilePath)!,Path.GetFileNameWithoutExtension(sinModelFilePath) + ".SIF");

        using (ISifDataReader sifDataReader = SesamDataFactory.CreateReader(tempDirectory, sinModelFilePath))
        {
            sifDataReader.CreateModel();
            
            // A relative, GUID-based name places the temporary file in the current working
            // directory and keeps separate runs from clashing.
            string outputSifFile = Guid.NewGuid().ToString() + ".SIN";

            using (var writer = SesamDataFactory.CreateWriter(outputSifFile))
            {
                foreach (var tab in sifDataReader.GetToc())
                {
                    writer.CreateTab(tab.Key, tab.Value.AllIndices.Select(item=>(long)item).ToArray(), tab.Value.Count);
                }

                // Reads each table in batches of 10 cards until the reader reports the end.
                int step = 10;

                foreach(var tab in sifDataReader.GetToc())
                {
                    sifDataReader.SetFirstTimeReadAll(tab.Key);
                    while (true)
                    {
                        var curentData = sifDataReader.ReadAll(tab.Key, step, out var end);
                        if (end)
                            break;
                        writer.WriteData(tab.Key, curentData);
                    }
                }

                writer.WriteSifFile(vtfxPath);
            };
            
            // Runs after the writer's using block, so the writer has been disposed before its
            // temporary file is removed.
            File.Delete(outputSifFile);
        }

        return vtfxPath;
    }
}
