/*
 * Writes a reduced SIF model that holds only chosen elements of an existing model and the nodes
 * those elements reference, renumbering both. The constructor opens the original model through a
 * reader backed by a temporary folder and reads each chosen element's GELMNT1 record to collect
 * its nodes. It then builds maps from original to new numbers, counting from 1 in ascending
 * original order. Each record given to Write is copied and has its element numbers replaced, then
 * its node numbers, then is rebuilt if it is SCONMESH. A record whose lookup fails is not passed
 * on to the inner SifFileWriterAdapter.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Callers pass records in the original model's numbering; the adapter forwards them in
    /// sub-model numbering, so construction must finish before any Write call.
    /// </summary>
    public class SifFileWriterAdapterSubModel : ISifDataWriter
    {
        private readonly ISifDataWriter subModelWriter;
        private readonly ISifDataReader originalModelReader;
        /// <summary>
        /// Holds the one GUID-named folder made by the constructor, relative to the current
        /// directory; Dispose deletes it.
        /// </summary>
        private readonly List<string> tempFolders = [];
        /// <summary>
        /// Key is the original internal element number, value the sub-model number, counted from 1
        /// in ascending key order.
        /// </summary>
        private readonly Dictionary<int, int> originalToSubModelElementNumberInternal = [];
        /// <summary>
        /// Key is the original internal node number, value the sub-model number, counted from 1 in
        /// ascending key order.
        /// </summary>
        private readonly Dictionary<int, int> originalToSubModelNodeNumberInternal = [];
        /// <summary>
        /// Per set key (entry 1 of a GSETMEMB node-set record), how many such records have been
        /// written so far; UpdateSet stores the running count in entry 2.
        /// </summary>
        private readonly Dictionary<int, int> numberOfGsetmembOnNodeSet = [];
        /// <summary>
        /// Same counter as above, for GSETMEMB element-set records.
        /// </summary>
        private readonly Dictionary<int, int> numberOfGsetmembOnElementSet = [];

        /// <summary>
        /// Will use the data accessed by the <paramref name="originalModelFilename"/> and
        /// modify the relevant data to suit the <paramref name="subModelInternalElementNumbers"/>
        /// the stream <paramref name="sinStream"/>. That is, after this constructor has been run
        /// the methods that are part of this class (inherited from the <see cref="ISifDataWriter"/>
        /// then occur as if the <paramref name="subModelInternalElementNumbers"/> was the full model.
        /// </summary>
        public SifFileWriterAdapterSubModel(Stream sinStream, string originalModelFilename, IEnumerable<int> subModelInternalElementNumbers)
        {
            tempFolders.Add(Guid.NewGuid().ToString());
            Directory.CreateDirectory(tempFolders[0]);
            originalModelReader = SifDataReaderFactory.CreateAutoSinBacking(tempFolders[0], originalModelFilename, false, out bool _);
            originalModelReader.CreateModel();
            subModelWriter = new SifFileWriterAdapter(sinStream);
            List<int> subModelInternalNodeNumbers = [];
            // Sorting makes new numbers follow original order: input {40, 12, 25} gives 12→1,
            // 25→2, 40→3.
            var sortedElementNumbers = subModelInternalElementNumbers.ToList();
            sortedElementNumbers.Sort();
            //Get the set of nodes from the set of elements
            foreach (int internalElementNumber in sortedElementNumbers)
            {
                // Dictionary.Add throws ArgumentException if the same element number appears twice
                // in the input.
                originalToSubModelElementNumberInternal.Add(internalElementNumber, originalToSubModelElementNumberInternal.Count + 1);
                var elementGeometryData = originalModelReader.ReadData("GELMNT1 ", new long[] { internalElementNumber });
                // An element with no GELMNT1 record, or more than one, still gets a number but
                // adds no nodes.
                if (elementGeometryData.Count == 1)
                {
                    Gelmnt1 elementGeometry = new(elementGeometryData[0].Data, false);
                    foreach (int nodeInternalNumber in elementGeometry.Nodin)
                    {
                        subModelInternalNodeNumbers.Add(nodeInternalNumber);
                    }
                }
            }

            //Add nodes to the element set
            subModelInternalNodeNumbers.Sort();
            // Distinct gives a node shared by several elements a single number, and the earlier
            // sort numbers nodes in ascending original order.
            foreach (int nodeNumber in subModelInternalNodeNumbers.Distinct())
            {
                originalToSubModelNodeNumberInternal.Add(nodeNumber, originalToSubModelNodeNumberInternal.Count + 1);
            }
        }

        /// <summary>
        /// Forwarded unchanged, so tab sizes are whatever the caller passes; nothing here
        /// recomputes them for the smaller model.
        /// </summary>
        public bool CreateTab(string name, long[] tabRef, long assumedCount = 0)
        {
            return subModelWriter.CreateTab(name, tabRef, assumedCount);
        }

        public long[] GetTabDimensions(string name)
        {
            return subModelWriter.GetTabDimensions(name);
        }

        public bool Write(string name, double[] sifVal, bool shiftRight)
        {
            throw new NotSupportedException();
        }

        public bool Write(string name, double[] sifVal)
        {
            // When the transformation reports false, the && stops the inner Write from running, so
            // the record is dropped and false is returned.
            var pair = GetModifiedValuesForSubModel(name, sifVal);
            return pair.Item1 && subModelWriter.Write(name, pair.Item2, false);
        }

        public bool WriteData(string name, List<ISifData> listOfData)
        {
            throw new NotSupportedException();
        }

        public bool WriteText(string name, long dataTypeIndex, List<string> sifText)
        {
            // Padding to eight characters lets a short name such as "TDELEM" match the padded
            // literals.
            string standardizedName = name.ToUpperInvariant().PadRight(8).ToUpperInvariant();
            if (standardizedName == "TDELEM  " ||
                standardizedName == "TDNODE  " ||
                standardizedName == "TDFATDAM")
            {
                // These text cards are dropped without being written.
                return false;
            }
            return subModelWriter.WriteText(name, dataTypeIndex, sifText);
        }

        public bool WriteSifFile(string filename)
        {
            return subModelWriter.WriteSifFile(filename);
        }

        /// <summary>
        /// <para>This is not relevant for this class. Will throw NotSupportedException.</para>
        /// <para>Write a model to a *.sin file pointed to by the <paramref name="filename"/> argument.
        /// The model is taken from the <paramref name="sifDataReader"/> as an <see cref="ISifDataReader"/>.
        /// The <paramref name="sifDataReader"/> can for example be a <seealso cref="SifModelFileAdapter"/>.</para>
        /// <para>The optional <paramref name="blockSize"/> argument defines how many data blocks in the model
        /// data file to read at a time before writing out to the specified *.sin file. This optional argument is of
        /// interest where incomplete models are being read and where it is advantageous to stream out data at
        /// given intervals.</para>
        /// </summary>
        public bool WriteSifFile(ISifDataReader sifDataReader, string filename, int blockSize = 10000)
        {
            throw new NotSupportedException();
        }

        public void Close()
        {
            Dispose();
        }

        public bool WriteDate(string programName, string programVersion, string programReleaseDate)
        {
            return subModelWriter.WriteDate(programName, programVersion, programReleaseDate);
        }

        public void Dispose()
        {
            // Close also ends here; the lock serialises disposal of the inner writer, the reader
            // and the temporary folder.
            lock (this)
            {
                subModelWriter.Dispose();
                originalModelReader.Dispose();
                foreach (var folder in tempFolders)
                {
                    DirectoryExtensions.DeleteFolder(folder, true, false, 5);
                }
            }
        }

        private (bool, double[]) GetModifiedValuesForSubModel(string name, double[] originalValues, bool shiftRight = false)
        {
            // With shiftRight the copy is one entry longer and index 0 stays zero; Write passes
            // false, so it is a plain same-length copy.
            double[] subModelValues = new double[shiftRight ? originalValues.Length + 1 : originalValues.Length];
            int offset = shiftRight ? 1 : 0;
            for (int i = 0; i < originalValues.Length; i++)
            {
                subModelValues[i + offset] = originalValues[i];
            }
            var Success = true;
            var standardizedName = name.ToUpperInvariant().PadRight(8).ToUpperInvariant();
            // The && chain stops at the first failing step: if the element lookup fails, node
            // numbers are not replaced.
            Success = Success && ReplaceInternalElementNumber(standardizedName, ref subModelValues);
            Success = Success && ReplaceInternalNodeNumbers(standardizedName, ref subModelValues);
            if (standardizedName == "SCONMESH")
            {
                Success = Success && UpdateSCONMESH(ref subModelValues);
            }
            return (Success, subModelValues);
        }

        /// <summary>
        /// Reads the entry as an int key and swaps in the sub-model number by building a new array
        /// assigned back through ref. It returns false when the element is outside the sub-model.
        /// </summary>
        private bool ReplaceInternalElementNumber(ref double[] data, int entry)
        {
            if (originalToSubModelElementNumberInternal.TryGetValue((int)data[entry], out var elementNumber))
            {
                data = data.Select((x, i) => i == entry ? elementNumber : x).ToArray();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Carries on after a missing node, so the array can come back partly renumbered together
        /// with a false result.
        /// </summary>
        private bool ReplaceInternalNodeNumbers(ref double[] data, params int[] entries)
        {
            bool allOk = true;
            foreach (var entry in entries)
            {
                if (originalToSubModelNodeNumberInternal.TryGetValue((int)data[entry], out var nodeNumber))
                {
                    data = data.Select((x, i) => i == entry ? nodeNumber : x).ToArray();
                }
                else
                {
                    allOk = false;
                }
            }
            return allOk;
        }

        /// <summary>
        /// Filters and renumbers a set-member record laid out as [length, set key, sequence, entry
        /// 3, entry 4, members…], where length counts the five header entries. Example with node
        /// map 101→4 and 300→9: [8, 7, s, 1, x, 101, 205, 300] becomes [7, 7, 1, 1, x, 4, 9] when
        /// it is the first record for key 7.
        /// </summary>
        private bool UpdateSet(Dictionary<int, int> lookup, Dictionary<int, int> numberOfSetsOnKey, ref double[] data)
        {
            List<double> subModelItems = [];

            int count = (int)data[0] - 5;
            bool any = false;
            for (int i = 0; i < count; i++)
            {
                if (lookup.TryGetValue((int)data[i + 5], out var value))
                {
                    subModelItems.Add(value);
                    any = true;
                }
            }
            if (!any)
            {
                // No member survived, so the whole record is dropped.
                return false;
            }

            subModelItems.Sort();
            if (subModelItems.Count != subModelItems.Distinct().Count())
            {
                // Raised when the input record repeats a member, because both maps give distinct
                // values to distinct keys.
                throw new InvalidOperationException("Duplicate elements in set");
            }
            int groupKey = (int)data[1];
            if (numberOfSetsOnKey.ContainsKey(groupKey))
            {
                numberOfSetsOnKey[groupKey]++;
            }
            else
            {
                numberOfSetsOnKey[groupKey] = 1;
            }

            double[] updated = new double[5 + subModelItems.Count];
            updated[0] = subModelItems.Count + 5;
            updated[1] = groupKey;
            updated[2] = numberOfSetsOnKey[groupKey];
            updated[3] = data[3];
            updated[4] = data[4];
            for (int i = 0; i < subModelItems.Count; i++)
            {
                updated[i + 5] = subModelItems[i];
            }
            data = updated;
            return any;
        }

        /// <summary>
        /// Rebuilds the record as [length, Ircon, group count, then Typrep, count and nodes for
        /// each kept group], keeping only mapped nodes. Example: Ircon 5 with one Typrep 1 group
        /// [10, 11, 12] and map 10→1, 12→2 gives [7, 5, 1, 1, 2, 1, 2].
        /// </summary>
        private bool UpdateSCONMESH(ref double[] data)
        {
            List<int> updated = [3];
            Sconmesh sconmesh = new();
            sconmesh.Initialize(data);
            updated.Add(sconmesh.Ircon);
            updated.Add(0);
            foreach (var ferep in sconmesh.ListOfFeRep)
            {
                List<int> filtered = [];
                // A group with any other Typrep keeps no nodes and so falls out of the record.
                if (ferep.Typrep == 1)
                {
                    foreach (var node in ferep.Ferep)
                    {
                        if (originalToSubModelNodeNumberInternal.TryGetValue(node, out var nodeNumber))
                        {
                            filtered.Add(nodeNumber);
                        }
                    }
                }
                else if (ferep.Typrep == 2)
                {
                    foreach (var node in ferep.Ferep)
                    {
                        if (originalToSubModelNodeNumberInternal.TryGetValue(node, out var nodeNumber))
                        {
                            filtered.Add(nodeNumber);
                        }
                    }
                }
                if (filtered.Count > 0)
                {
                    updated[0] = updated[0] + 2 + filtered.Count;
                    updated[2] = updated[2] + 1;
                    updated.Add(ferep.Typrep);
                    updated.Add(filtered.Count);
                    updated.AddRange(filtered);
                }
            }
            data = updated.Select(x => (double)x).ToArray();
            // A length of 3 means no group survived, and the record is dropped.
            return data[0] > 3;
        }

        private bool ReplaceInternalElementNumber(string standardizedName, ref double[] data)
        {
            //In all cases below the entry is ElNo, and we need to replace this value with the new internal element number
            switch (standardizedName)
            {
                // These cards are never written to the sub-model.
                case "PVFATDAM":
                case "RVFATDMG":
                case "RVFATPRP":
                    return false;
                case "BAHAMAS ":
                case "GELREF1 ":
                case "WHYCOEL ":
                case "WHYPREL ":
                    return ReplaceInternalElementNumber(ref data, 1);
                case "RVFATDAM":
                case "RVSTRAIN":
                case "RVELNFOR":
                case "RVSTRESS":
                case "BEDRAG1 ":
                case "BEMASS1 ":
                case "BEWAKIN ":
                case "BEWALO1 ":
                case "RDPOINTS":
                case "RVFORCES":
                    return ReplaceInternalElementNumber(ref data, 2);
                case "GELMNT1 ":
                    // The node count comes from the element type in entry 3. Node entries start at
                    // index 5, and the element number sits at index 2.
                    int subelmtv = (int)data[3];
                    if (originalToSubModelElementNumberInternal.ContainsKey((int)data[2]))
                    {
                        int numberOfNodes = Gelmnt1.GetNumberOfNodes(subelmtv);
                        for (int i = 0; i < numberOfNodes; i++)
                        {
                            int index = 5 + i;
                            // A failed node lookup is not reported here, and the record is kept as
                            // long as its element is in the map.
                            ReplaceInternalNodeNumbers(ref data, index);
                        }
                        ReplaceInternalElementNumber(ref data, 2);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                case "BELOAD1 ":
                case "BEISTE  ":
                case "BEUSLO  ":
                case "BEUVLO  ":
                case "BELLAX  ":
                case "BELLO2  ":
                    return ReplaceInternalElementNumber(ref data, 5);
                case "GSETMEMB":
                    // Only element sets (entry 3 equal to 2) are filtered here; node sets pass
                    // through this step and are handled in the node switch.
                    if (data[3] == 2)
                    {
                        return UpdateSet(originalToSubModelElementNumberInternal, numberOfGsetmembOnElementSet, ref data);
                    }
                    return true;

                default:
                    // Cards not listed pass through unchanged.
                    return true;
            }
        }

        private bool ReplaceInternalNodeNumbers(string standardizedName, ref double[] data)
        {
            //For the cards below we find the entries with node numbers and replace them with the new model node numbers
            switch (standardizedName)
            {
                case "PVFATDAM":
                    return false;
                case "BNBCD   ":
                case "BNDOF   ":
                case "BNMASS  ":
                case "GCOORD  ":
                    return ReplaceInternalNodeNumbers(ref data, 1);
                case "RVNODACC":
                case "RVNODVEL":
                case "RVNODDIS":
                case "RVNODREA":
                case "GNODE   ":
                case "BNWALO  ":
                    return ReplaceInternalNodeNumbers(ref data, 2);
                case "BLDEP   ":
                case "BNIEQ   ":
                    // Both entries 1 and 2 hold node numbers, and both must map for the record to
                    // be kept.
                    return ReplaceInternalNodeNumbers(ref data, 1, 2);
                case "BNDISPL ":
                case "BNACCLO ":
                case "BNINCO  ":
                case "BNLOAX  ":
                case "BNLOAD  ":
                case "BNTEMP  ":
                    return ReplaceInternalNodeNumbers(ref data, 5);
                case "GSETMEMB":
                    if (data[3] == 1)
                    {
                        return UpdateSet(originalToSubModelNodeNumberInternal, numberOfGsetmembOnNodeSet, ref data);
                    }
                    return true;
                case "BQDP    ":
                    // Writing this card aborts Write with an exception instead of returning false.
                    throw new NotSupportedException();
                default:
                    return true;
            }
        }
    }
}
