using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Factory to create SifFileWriterAdapter instances (instances of ISifDataWriter). 
    /// </summary>
    public static class SifFileWriterAdapterFactory
    {
        /// <summary>
        /// Performs all operations needed for writing SIF format data to the model file
        /// defined by the <paramref name="sinName"/> argument
        /// </summary>
        /// <param name="sinName">Filename for the model file to be written</param>
        public static ISifDataWriter Create(string sinName)
        {
            // FileMode.Create truncates an existing file, and FileShare.ReadWrite lets other
            // handles open it while the writer holds it.
            var stream = new FileStream(sinName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            return new SifFileWriterAdapter(stream);
        }
        /// <summary>
        ///  Performs all operations needed for writing SIF format data to the model stream
        ///  defined by the <paramref name="sinStream"/> argument.
        ///  The <paramref name="sinStream"/> can for example be a <c ><see cref="FileStream"/></c> stream denoting
        ///  the SIF format data file to be written out.
        /// </summary>
        public static ISifDataWriter Create(Stream sinStream)
        {
            return new SifFileWriterAdapter(sinStream);
        }

        /// <summary>
        /// Element numbers come from GSETMEMB records of element type (Istype 2) whose set number
        /// matches a TDSETNAM entry whose trimmed first text equals one of the given names.
        /// Matching is case sensitive and exact after trimming.
        /// </summary>
        public static ISifDataWriter CreateSubModel(string sinName, string originalModelFilename, IEnumerable<string> subModelElementSets)
        {
            var stream = new FileStream(sinName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            // The reader needs its own backing folder, so a unique one is made in the working
            // directory and removed once the set lookup is done.
            string tempfolder = Guid.NewGuid().ToString();
            Directory.CreateDirectory(tempfolder);
            List<int> subModelInternalElementNumbers = [];
            using (var reader = SifDataReaderFactory.CreateAutoSinBacking(tempfolder, originalModelFilename, false, out _))
            {
                reader.CreateModel();
                reader.SetFirstTimeReadAll("TDSETNAM");
                // SetFirstTimeReadAll must come before each ReadAll so the sequential read starts
                // at the first record of that table.
                var setNames = reader.ReadAll("TDSETNAM", int.MaxValue);
                reader.SetFirstTimeReadAll("GSETMEMB");
                var setMemberdata = reader.ReadAll("GSETMEMB", int.MaxValue);
                
                foreach (var setName in setNames)
                {
                    foreach (var subModelElementSet in subModelElementSets)
                    {
                        if (setName.TextList[0].Trim() == subModelElementSet)
                        {
                            // Entry 1 of a TDSETNAM record holds the set number, compared below
                            // with the set reference of each member record.
                            double setnumber = setName.Data[1];
                            
                            foreach (var memberdata in setMemberdata)
                            {
                                Gsetmemb setMemb = new(memberdata.Data, true);
                                if (setMemb.Isref == setnumber && setMemb.Istype == 2)
                                {
                                    subModelInternalElementNumbers.AddRange(setMemb.Irmemb);
                                }
                            }
                        }
                    }
                }
            }
            // This runs only when the reading above succeeded; if it throws, the temporary folder
            // stays on disk.
            Directory.Delete(tempfolder, true);
            // An element found in several chosen sets appears more than once, so the list is
            // sorted and made distinct. For example, sets {3,1} and {1,7} give 1,3,7.
            subModelInternalElementNumbers.Sort();
            return CreateSubModel(stream, originalModelFilename, subModelInternalElementNumbers.Distinct());
        }

        public static ISifDataWriter CreateSubModel(string sinName, string originalModelFilename, IEnumerable<int> subModelInternalElementNumbers)
        {
            var stream = new FileStream(sinName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            return CreateSubModel(stream, originalModelFilename, subModelInternalElementNumbers);
        }

        public static ISifDataWriter CreateSubModel(Stream sinStream, string originalModelFilename, IEnumerable<int> subModelInternalElementNumbers)
        {
            return new SifFileWriterAdapterSubModel(sinStream, originalModelFilename, subModelInternalElementNumbers);
        }
    }
}
