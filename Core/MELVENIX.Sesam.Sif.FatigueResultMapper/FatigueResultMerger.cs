using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Sif.Merger;
using MELVENIX.Sesam.Sif.Decoder;
using System.Globalization;
using MELVENIX.Sesam.SifApi.Merger;
using System;
using System.Linq;

namespace MELVENIX.Sesam.Sif.FatigueResultMapper {
    public class FatigueResultMerger : IFatigueResultMerger, IFatigueResultMergerHidden {

        #region real constructor

        private readonly string _outputFolder;
        /// <summary>
        /// Stays null until Merge finds both input files, which is why
        /// WriteTheMergedTableOfContents checks it.
        /// </summary>
        private IMerger _merger;
       
        #endregion real constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="outputFolder">User folder for the temporary output files</param>
        public FatigueResultMerger(string outputFolder) {
            _outputFolder = outputFolder;
        }

        #region IP FatigueResultMerge

        /// <summary>
        /// Invoke the ```Merge``` method and return the ```StatusCode``` of the merging (Note - the method might return _merger.Merge()). 
        /// </summary>
        /// <param name="dynamicResultFileName">Name of the external file containing the result of the dynamic load cases</param>
        /// <param name="staticResultFileName">Name of the external file containing the result of the static load cases</param>
        /// <param name="mergedFile">Name of the external file containing the result of the merged result of the dynamic and staic load cases</param>
        /// <returns>Status code of the merging, where zero/0 indicates success</returns>
        public int Merge(string dynamicResultFileName, string staticResultFileName, string mergedFile) {


            var dynamicResultFileInfo = new System.IO.FileInfo(dynamicResultFileName);
            var staticResultFileInfo = new System.IO.FileInfo(staticResultFileName);
            var mergedFileInfo = new System.IO.FileInfo(mergedFile);

            // Both inputs must exist before a merger is created; if either is missing the result
            // is -1 and _merger keeps its earlier value, which may be null.
            if ((dynamicResultFileInfo.Exists == true) && (staticResultFileInfo.Exists == true)) {
                _merger = MergerFactory.Create(_outputFolder, dynamicResultFileInfo, staticResultFileInfo, mergedFileInfo);
                var diag = _merger.GetDiagnostic;
                // A diagnostic pair other than (0, 0) from the factory means the merger cannot
                // run, and the result is -2 without Merge being called.
                if ((diag.Key == 0) && (diag.Value == 0)) {
                    var statusCode = _merger.Merge(); // Merge the fragments
                    // Close runs only after a zero status, so after a failed merge the merger
                    // stays open and its status code is passed back as it is.
                    if (statusCode == 0) {
                        _merger.Close(); // Returns and close the merge results
                    }
                    return statusCode;
                } else {
                    return -2;
                }
            }
            return -1;
        }

        #endregion IP FatigueResultMerge

        #region IP FatigueResultMergeTest

        /// <summary>
        /// Read the results from the external files containing ```RDRESREF```.
        /// </summary>
        public void WriteRdresrefRblodcmb(string dataIdentifier, string fileNamePath) {
            var fileInfoDynamicResult = new System.IO.FileInfo(fileNamePath);

            var result = SifDataReaderFactory.Create(_outputFolder, fileInfoDynamicResult, false);

            if (result.CreateModel() == 0) {

                // The dump name is the input path with the identifier and ".txt" added, e.g.
                // "a.sin" and "X" give "a.sinX.txt".
                var fi = new System.IO.FileInfo(fileNamePath + dataIdentifier + ".txt");
                var streamWriter = new System.IO.StreamWriter(fi.FullName);

                streamWriter.WriteLine("Beg MELVENIX.Sesam.Sif.FatigueMerge.WriteRdresrefRblodcmb");
                streamWriter.WriteLine();

                var count = result.GetCount("RDRESREF");

                for (int index = 0; index < count; index++) {
                    // Record indices here are 1-based, so loop index 0 reads record 1; RBLODCMB is
                    // read at the same index, which pairs each reference with its load
                    // combination.
                    var rdresrefs = result.ReadData("RDRESREF", new long[] { index + 1, 0L, 0L }); // Note - first argument contains index 
                    var rblodcmb = result.ReadData("RBLODCMB", new long[] { index + 1, 0L, 0L }); // Note - first argument contains index 

                    // First() throws when a read returns no data, for example when there are fewer
                    // RBLODCMB records than RDRESREF.
                    Rdresref rdresref = new Rdresref(rdresrefs.First().Data);
                    Rblodcmb rblod = new Rblodcmb(rblodcmb.First().Data);
                    streamWriter.WriteLine(rdresref.GetSifText());
                    streamWriter.WriteLine(rblod.GetSifText());
                }

                streamWriter.WriteLine();
                streamWriter.WriteLine("End MELVENIX.Sesam.Sif.FatigueMerge.WriteRdresrefRblodcmb");
                streamWriter.Flush();
                streamWriter.Close();
            }

            // The reader is closed whether or not CreateModel succeeded.
            result.Close();
        }


        /// <summary>
        /// Writes the merged table of contents to a text file
        /// </summary>
        public void WriteTheMergedTableOfContents(string fileNamePath) {

            // "ToC.txt" is added straight onto the given path, so a path without a trailing
            // separator yields a file name such as "runToC.txt".
            var fi = new System.IO.FileInfo(fileNamePath + "ToC.txt");
            var streamWriter = new System.IO.StreamWriter(fi.FullName);

            streamWriter.WriteLine("Beg MELVENIX.Sesam.Sif.FatigueMerge.Example");
            streamWriter.WriteLine();


            // This can be called before Merge, so the null case writes a note in place of the
            // table.
            if (_merger != null) {
                // Writes the merged table of contents - note the method might be called before the merge is carried out!
                foreach (var t in _merger.GetMergedTableOfContents) {
                    streamWriter.WriteLine(t.ToString());
                }
            } else {
                streamWriter.WriteLine("*** The merger is null - Invoke the Merge() method ***");
            }
            streamWriter.WriteLine();
            streamWriter.WriteLine("End MELVENIX.Sesam.Sif.FatigueMerge.Example");

            streamWriter.Flush();
            streamWriter.Close();
        }




        /// <summary>
        /// Test to write SIN-file to a SIF-file. The name of the SIF-file is the original but post-fixed with '.sif' -
        /// Note if the extension of the file is .sin, then the '.sin'-text will be replaced with '.sif)'
        /// </summary>
        /// <param name="fileNamePath">Full path of the file that must be read</param>
        public void WriteTheMergedFileAsSifFile(string fileNamePath) {
            if (FileHelper.IsFileNameValid(fileNamePath)) {
                var outputPathName = CreateFileName(fileNamePath);

                var fileInfoDynamicResult = new System.IO.FileInfo(fileNamePath);
                if (fileInfoDynamicResult.Exists == true) {
                    using (var sifDataReader = SifDataReaderFactory.Create(_outputFolder, fileInfoDynamicResult, false)) {
                        if (0 == sifDataReader.CreateModel()) {
                            var w = new SifWriter(new System.IO.StreamWriter(outputPathName).BaseStream) {
                            };

                            // IDENT cards are written first so that they open the output file; the
                            // loop below skips IDENT so it is not written a second time.
                            sifDataReader.SetFirstTimeReadAll("IDENT   ");
                            foreach (var data in sifDataReader.ReadAll("IDENT   ", sifDataReader.GetCount("IDENT   "), out bool isLastCard)) {
                                // The second argument is true unless the card's type is one whose
                                // length comes first.
                                w.WriteCard(data, !CoreDefinitions.IsLengthFirstDataType(data.Ident));
                            }

                            foreach (var toc in sifDataReader.GetToc()) {
                                // Keys are trimmed before comparing because the IDENT key is
                                // padded to eight characters with spaces.
                                if (toc.Key.ToUpperInvariant().Trim() != "IDENT   ".Trim()) {
                                    sifDataReader.SetFirstTimeReadAll(toc.Key.ToUpperInvariant());
                                    foreach (var data in sifDataReader.ReadAll(toc.Key.ToUpperInvariant(), sifDataReader.GetCount(toc.Key), out bool isLastCard)) {
                                        w.WriteCard(data, !CoreDefinitions.IsLengthFirstDataType(data.Ident));
                                    }
                                }
                            }
                            // The IEND card closes the file after every table-of-contents group
                            // has been written.
                            w.WriteIend(0);
                            w.Flush();
                            w.Close();
                        }
                    }
                }
            } else {
                // An invalid name throws, but a valid name for a file that does not exist returns
                // without writing anything.
                throw new Exception(nameof(FatigueResultMerger) + "." + nameof(WriteTheMergedFileAsSifFile) + " -- Invalid file name = " + new System.IO.FileInfo(fileNamePath).Name.ToString(CultureInfo.InvariantCulture));
            }
        }


        /// <summary>
        /// Creates the name of the SIF-file. The name is the original but post-fixed with '.sif' -
        /// Note if the extension of the file is .sin, then the extension will be replaced with '.sif'
        /// </summary>
        /// <param name="fileNamePath">Full path of the file that must be read</param>
        private string CreateFileName(string fileNamePath) {

            var newFileInfo = new System.IO.FileInfo(fileNamePath);

            // The comparison is upper-case, so ".sin", ".SIN" and ".Sin" are all replaced; any
            // other extension keeps its name and gets ".sif" appended, e.g. "a.dat" gives
            // "a.dat.sif".
            if (newFileInfo.Extension.ToUpperInvariant() == ".SIN") {
                return System.IO.Path.ChangeExtension(fileNamePath, ".sif"); // Note - Any postfix MUST be lower case
            }
            return fileNamePath + ".sif";
        }

        #endregion IP FatigueResultMergeTest
    }

    /// <summary>
    /// Factory for creating the ```FatigueResultMerger```
    /// </summary>
    public static class FatigueResultMergerFactory {
        /// <summary>
        /// Creates an instance of ```IFatigueResultMerger```
        /// </summary>
        /// <param name="outputFolder">Output folder</param>
        /// <returns></returns>
        public static IFatigueResultMerger Create(string outputFolder) {
            return new FatigueResultMerger(outputFolder);
        }
    }
}
