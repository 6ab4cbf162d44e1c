/*
 * Reads fatigue damage cards from a file and collects them into two dictionaries keyed by case
 * number, one holding value arrays and one holding trimmed text lists. The return value reports
 * whether a card marking damage results was seen, and the dictionaries can be filled even when it
 * is false.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Wind.Helpers.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MELVENIX.Sesam.Wind.DamageResults
{
    public static class SinFileReader
    {
        public static bool GetRvFatDamAndTdFatDam(string fileName, string folder, out Dictionary<int, double[]> rvFatDam, out Dictionary<int, List<string>> tdFatDam )
        {
            rvFatDam = null;
            tdFatDam = null;
            bool isResultAvailable = false;
            try
            {
                // Only the file name part of fileName is used, so any directory it carries is
                // replaced by folder.
                var filePath = Path.Combine(folder, Path.GetFileName(fileName));
                var fi = new FileInfo(filePath);
                // A missing file makes Length throw, which the catch turns into false. An empty
                // file leaves both dictionaries null and returns false.
                if (fi.Length > 0)
                {
                    rvFatDam = [];
                    tdFatDam = [];
                    foreach (ISifData sifData in Helpers.ReadCardsFromFile(filePath))
                    {
                        var caseNumber = 0;
                        switch (sifData.Ident)
                        {
                            case "RVFATDAM":
                                {
                                    Convert.ToInt32(sifData[1]); // The first value is just some kind of pointer old SIN used
                                    
                                    caseNumber = Convert.ToInt32(sifData[2]);
                                    // The first card for a case wins. Later duplicates are
                                    // skipped, and continue moves on to the next card.
                                    if (rvFatDam.ContainsKey(caseNumber))
                                    {
                                        continue;
                                    }

                                    rvFatDam.Add(caseNumber, sifData.Data!);

                                }
                                break;

                            case "TDFATDAM":
                                {
                                    // Here the case number is the first field, unlike RVFATDAM
                                    // where it is the second.
                                    caseNumber = Convert.ToInt32(sifData[1]);
                                    if (tdFatDam.ContainsKey(caseNumber))
                                    {
                                        continue;
                                    }

                                    tdFatDam.Add(caseNumber, sifData.TextList.Select(x => x.Trim()).ToList());

                                }
                                break;

                            case "RDFATDMG":
                                // Only this card makes the method return true.
                                isResultAvailable = true;
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // An exception after the dictionaries were created falls through and returns the
                // flag. The dictionaries then hold whatever was read before the failure.
                if (rvFatDam == null)
                {
                    return false; // No result found
                }
            }

            return isResultAvailable;
        }
    }
}
