/*
 * Filters the records of an original SIF model into a smaller submodel and renumbers internal
 * element and node numbers so they run from 1. The constructor opens the original model through a
 * reader whose backing data sits in a temporary folder. It numbers the given elements in their
 * enumeration order and collects their nodes from GELMNT1 records, numbering those in ascending
 * original order. It then gathers the concepts whose SCONMESH references touch a kept node or
 * element, together with all their parent concepts. Write and WriteText then sit in front of a
 * SifFileWriterAdapter and either forward each record renumbered, drop it by returning false, or
 * throw. Dispose releases the writer and the reader and deletes the temporary folder.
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
    /// Creates submodels (sif files)
    /// </summary>
    public class SifFileWriterAdapterSubModel : ISifDataWriter
    {
        /// <summary>
        /// Destination writer built on the output stream given to the constructor; every record
        /// that survives filtering is forwarded here.
        /// </summary>
        private ISifDataWriter subModelWriter;
        /// <summary>
        /// Reader over the original model, used by the constructor to build the lookups and
        /// disposed in Dispose.
        /// </summary>
        private ISifDataReader originalModelReader;

        /// <summary>
        /// Holds one GUID-named folder, created relative to the current directory, where the reader
        /// keeps its backing data.
        /// </summary>
        private List<string> tempFolders = new();//Folders to delete at dispose

        /// <summary>
        /// Maps an original internal element number to its submodel number, assigned 1, 2, 3 in
        /// enumeration order; e.g. input {40, 7} gives 40→1 and 7→2.
        /// </summary>
        private Dictionary<int, int> originalToSubModelElementNumberInternal = new Dictionary<int, int>();
        /// <summary>
        /// Maps an original internal node number to its submodel number, assigned in ascending
        /// original order; e.g. nodes 12, 5, 12 give 5→1 and 12→2.
        /// </summary>
        private Dictionary<int, int> originalToSubModelNodeNumberInternal = new Dictionary<int, int>();
        /// <summary>
        /// Per node-set reference, how many GSETMEMB records for that set have been written so far;
        /// the count becomes the record's entry at index 2.
        /// </summary>
        private Dictionary<int, int> numberOfGsetmembOnNodeSet = new Dictionary<int, int>();
        /// <summary>
        /// Same per-set counter as above, for element sets.
        /// </summary>
        private Dictionary<int, int> numberOfGsetmembOnElementSet = new Dictionary<int, int>();
        /// <summary>
        /// IRCON values whose SCONCEPT, SCONMESH and SCONPLIS records and TDSCONC texts are kept.
        /// </summary>
        private HashSet<int> conceptsToInclude = new();

        /// <summary>
        /// Creates submodels (sif files)
        /// </summary>
        /// <param name="sinStream"></param>
        /// <param name="originalModelFilename"></param>
        /// <param name="subModelInternalElementNumbers"></param>
        public SifFileWriterAdapterSubModel(Stream sinStream, string originalModelFilename, IEnumerable<int> subModelInternalElementNumbers)
        {
            tempFolders.Add(Guid.NewGuid().ToString());
            Directory.CreateDirectory(tempFolders[0]);
            // The reader keeps its backing data in the temporary folder, which Dispose deletes
            // afterwards.
            this.originalModelReader = SifDataReaderFactory.CreateAutoSinBacking(tempFolders[0], originalModelFilename, false, out bool isConvertedDwn);
            this.originalModelReader.CreateModel();

            this.subModelWriter = new SifFileWriterAdapter(sinStream);

            //Build lookup from original to new model internal element numbers
            List<int> subModelNodeNumbersInternal = new();
            subModelInternalElementNumbers.ToList().Sort();
            // Every element gets the next number, even one without a GELMNT1 record; a repeated
            // element number makes Dictionary.Add throw ArgumentException.
            foreach (int elementNumber in subModelInternalElementNumbers)
            {
                originalToSubModelElementNumberInternal.Add(elementNumber, originalToSubModelElementNumberInternal.Count + 1);
                List<ISifData> sifData = originalModelReader.ReadData(CoreDefinitions.NAMEGELMNT1, [elementNumber]);
                // Only an element with exactly one GELMNT1 record contributes nodes; otherwise it
                // keeps its number but adds no nodes.
                if (sifData.Count == 1)
                {
                    // Nodin holds the element's internal node numbers; nodes shared between
                    // elements are added more than once here and collapsed by Distinct below.
                    int[] nodeNumbers = new Gelmnt1(sifData[0].Data, false).Nodin;
                    for (int j = 0; j < nodeNumbers.Length; ++j)
                    {
                        int nodeNumber = nodeNumbers[j];
                        subModelNodeNumbersInternal.Add(nodeNumber);
                    }
                }
            }
            // Sorting before Distinct makes node numbering follow ascending original node number.
            subModelNodeNumbersInternal.Sort();
            foreach (int nodeNumberInternal in subModelNodeNumbersInternal.Distinct())
            {
                originalToSubModelNodeNumberInternal.Add(nodeNumberInternal, originalToSubModelNodeNumberInternal.Count + 1);
            }

            // Concepts attached directly to the submodel: any SCONMESH that lists at least one
            // kept node or element.
            HashSet<int> conceptRefNumbers = new();
            // SetFirstTimeReadAll is called before each ReadAll pass over a data type.
            this.originalModelReader.SetFirstTimeReadAll(CoreDefinitions.NAMESCONMESH);
            foreach (ISifData sifData in this.originalModelReader.ReadAll(CoreDefinitions.NAMESCONMESH, int.MaxValue))
            {
                Sconmesh sconmesh = new Sconmesh();
                sconmesh.Initialize(sifData.Data);
                foreach (FeRep feRep in sconmesh.ListOfFeRep)
                {
                    // TYPREP 1 lists node numbers and TYPREP 2 element numbers; any other value
                    // aborts the constructor.
                    if (feRep.Typrep == 1)
                    {
                        foreach (int nodeNumber in feRep.Ferep)
                        {
                            if (this.originalToSubModelNodeNumberInternal.TryGetValue(nodeNumber, out int newNodeNumber))
                            {
                                conceptRefNumbers.Add(sconmesh.Ircon);
                            }
                        }
                    }
                    else if (feRep.Typrep == 2)
                    {
                        foreach (int elementNumber in feRep.Ferep)
                        {
                            if (this.originalToSubModelElementNumberInternal.TryGetValue(elementNumber, out int newElementNumber))
                            {
                                conceptRefNumbers.Add(sconmesh.Ircon);
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("On SCONMESH, TYPREP must be 1 or 2.");
                    }
                }
            }

            // Child-to-parent map built from every SCONCEPT; two records with the same IRCON make
            // Add throw.
            Dictionary<int, int> parentNumberLookup = new();
            this.originalModelReader.SetFirstTimeReadAll(CoreDefinitions.NAMESCONCEPT);
            foreach (ISifData sifData in this.originalModelReader.ReadAll(CoreDefinitions.NAMESCONCEPT, int.MaxValue))
            {
                Sconcept sconcept = new Sconcept();
                sconcept.Initialize(sifData.Data);
                parentNumberLookup.Add(sconcept.Ircon, sconcept.Irparent);
            }

            // Walks up from each referenced concept until a parent of 0 or an unknown concept;
            // e.g. concept 7 with parent 3, and 3 with parent 0, keeps both 7 and 3.
            foreach (int conceptRefNumber in conceptRefNumbers)
            {
                int parent = conceptRefNumber;
                while (parent != 0)
                {
                    this.conceptsToInclude.Add(parent);
                    if (parentNumberLookup.TryGetValue(parent, out int newParent))
                    {
                        parent = newParent;
                    }
                    else
                    {
                        parent = 0;
                    }
                }
            }
        }

        #region Writings

        /// <summary>
        /// Create tab
        /// </summary>
        /// <param name="name">Data type name</param>
        /// <param name="tabRef">Tab reference</param>
        /// <param name="assumedCount">Assumed count</param>
        /// <returns>Returns true if no error</returns>
        public bool CreateTab(string name, long[] tabRef, long assumedCount = 0)
        {
            return subModelWriter.CreateTab(name, tabRef, assumedCount);
        }

        /// <summary>
        /// Get tab dimensions
        /// </summary>
        /// <param name="name">Data type name</param>
        /// <returns>Return inteters to define tab dimensions</returns>
        public long[] GetTabDimensions(string name)
        {
            return subModelWriter.GetTabDimensions(name);
        }

        /// <summary>
        /// Only the two-argument Write overload is supported.
        /// </summary>
        public bool Write(string name, double[] sifVal, bool shiftRight)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Concept records are written only if their IRCON is in conceptsToInclude, with SCONMESH
        /// first cut down to its kept references; other records are written only if renumbering
        /// succeeds. Returns false for a dropped record, else the writer's result.
        /// </summary>
        public bool Write(string name, double[] sifVal)
        {
            // Upper-casing and padding to eight characters lets names match the CoreDefinitions
            // constants, e.g. "gnode" becomes "GNODE   ".
            string standardizedName = name.ToUpperInvariant().PadRight(8).ToUpperInvariant();

            //Concepts
            if (TryGetConceptReferenceNumber(standardizedName, sifVal, out int ircon))
            {
                if (this.conceptsToInclude.Contains(ircon))
                {
                    if (standardizedName == CoreDefinitions.NAMESCONMESH)
                    {
                        // Works on a copy so the caller's array is untouched; UpdateSCONMESH
                        // replaces the copy with a rebuilt array.
                        double[] modifiedSconmesh = GetModifiedValuesArray(sifVal);
                        this.UpdateSCONMESH(ref modifiedSconmesh);
                        return subModelWriter.Write(CoreDefinitions.NAMESCONMESH, modifiedSconmesh);
                    }
                    else
                    {
                        return subModelWriter.Write(standardizedName, sifVal);
                    }
                }
            }
            else
            {
                (bool success, double[] modifiedValues) = this.GetModifiedValuesForSubModel(standardizedName, sifVal);
                if (success)
                {
                    return subModelWriter.Write(standardizedName, modifiedValues);
                }
            }

            return false;
        }

        public bool WriteData(string name, List<ISifData> listOfData)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Text keyed by concept, element or node is kept only when the key belongs to the
        /// submodel, and element and node keys are renumbered; other text data types pass through
        /// unchanged.
        /// </summary>
        public bool WriteText(string name, long dataTypeIndex, List<string> sifText)
        {
            string standardizedName = name.ToUpperInvariant().PadRight(8).ToUpperInvariant();//No case sensitivities

            switch (standardizedName)
            {
                case CoreDefinitions.NAMETDSCONC:
                    {
                        // For TDSCONC, dataTypeIndex carries the concept's IRCON.
                        int refNumber = (int)dataTypeIndex;
                        if (this.conceptsToInclude.Contains(refNumber))
                        {
                            return subModelWriter.WriteText(name, dataTypeIndex, sifText);
                        }
                    }
                    break;
                case CoreDefinitions.NAMETDELEM:
                    {
                        int elementNumberInternal = (int)dataTypeIndex;
                        if (this.originalToSubModelElementNumberInternal.TryGetValue(elementNumberInternal, out int newElementNumber))
                        {
                            return subModelWriter.WriteText(name, newElementNumber, sifText);
                        }
                    }
                    break;
                case CoreDefinitions.NAMETDNODE:
                    {
                        int nodeNumberInternal = (int)dataTypeIndex;
                        if (this.originalToSubModelNodeNumberInternal.TryGetValue(nodeNumberInternal, out int newNodeNumber))
                        {
                            return subModelWriter.WriteText(name, newNodeNumber, sifText);
                        }
                    }
                    break;
                case CoreDefinitions.NAMETDFATDAM:
                    // A result file containing this data type aborts the whole run.
                    throw new Exception("This utility cannot be used for results containing the TDFATDAM datatype.");
                default:
                    return subModelWriter.WriteText(name, dataTypeIndex, sifText);
            }
            return false;
        }

        public bool WriteSifFile(string filename)
        {
            return subModelWriter.WriteSifFile(filename);
        }

        public bool WriteSifFile(ISifDataReader sifDataReader, string filename, int blockSize = 10000)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Obsolete interface. New code should use Dispose()
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        public bool WriteDate(string programName, string programVersion, string programReleaseDate)
        {
            return subModelWriter.WriteDate(programName, programVersion, programReleaseDate);
        }

        /// <summary>
        /// Delete temporary folders
        /// </summary>
        public void Dispose()
        {
            // Close also ends here, so the lock keeps concurrent Close and Dispose calls from
            // releasing resources at the same time.
            lock (this)
            {
                if (this.subModelWriter is not null)
                {
                    subModelWriter.Dispose();
                }
                if (this.originalModelReader is not null)
                {
                    originalModelReader.Dispose();
                }
                // The reader is disposed before the folder holding its backing data is removed.
                foreach (string tempFolder in this.tempFolders)
                {
                    DirectoryExtensions.DeleteFolder(tempFolder, true, false, 5);
                }
            }
        }

        #endregion Writings

        #region Helpers

        /// <summary>
        /// Because of &amp;&amp;, node renumbering runs only if element renumbering succeeded; a
        /// false result makes Write drop the record.
        /// </summary>
        private (bool success, double[] modifiedValues) GetModifiedValuesForSubModel(string standardizedName, double[] originalValues)
        {
            double[] modifiedValues = GetModifiedValuesArray(originalValues);
            return (ReplaceInternalElementNumber(standardizedName, ref modifiedValues)
                        && ReplaceInternalNodeNumbers(standardizedName, ref modifiedValues),
                    modifiedValues);
        }

        /// <summary>
        /// SCONCEPT, SCONMESH and SCONPLIS carry IRCON at index 1; returning true for them sends
        /// these records down the concept path instead of the renumbering path.
        /// </summary>
        private bool TryGetConceptReferenceNumber(string standardizedName, double[] sifVal, out int ircon)
        {
            ircon = -1;

            if (standardizedName == CoreDefinitions.NAMESCONCEPT || standardizedName == CoreDefinitions.NAMESCONMESH || standardizedName == CoreDefinitions.NAMESCONPLIS)
            {
                ircon = (int)sifVal[1];//Ircon is on the second place (indexer 1)
                return true;
            }

            return false;
        }

        private double[] GetModifiedValuesArray(double[] originalValues)
        {
            //Make a copy, so that the original values are unchanged
            return (double[])originalValues.Clone();
        }

        /// <summary>
        /// Internal element number on element,return false if failure
        /// </summary>
        /// <param name="data"></param>
        /// <param name="entry">Table entry where element number is stored</param>
        /// <returns></returns>
        private bool ReplaceInternalElementNumber(ref double[] data, int entry)
        {
            if (this.originalToSubModelElementNumberInternal.TryGetValue((int)data[entry], out int newElementNumber))
            {
                data[entry] = newElementNumber;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Internal node numbers on data type,return false if failure
        /// </summary>
        /// <param name="data"></param>
        /// <param name="entries">Table entries where node numbers are stored</param>
        /// <returns></returns>
        private bool ReplaceInternalNodeNumbers(ref double[] data, params int[] entries)
        {
            bool success = true;
            foreach (int entry in entries)
            {
                if (this.originalToSubModelNodeNumberInternal.TryGetValue((int)data[entry], out int newNodeNumber))
                {
                    data[entry] = newNodeNumber;
                }
                else
                {
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Rebuilds a GSETMEMB record with only the members found in lookup, renumbered and sorted.
        /// Index 0 is the length, 1 the set reference, 2 the per-set sequence, 3 and 4 are copied,
        /// and members start at 5. E.g. [8, 4, 1, 2, 0, 40, 9, 7] with 40→1, 7→2 and 9 absent
        /// becomes [7, 4, n, 2, 0, 1, 2], with n the running count for set 4.
        /// </summary>
        private bool UpdateSet(Dictionary<int, int> lookup, Dictionary<int, int> numberOfSetsOnKey, ref double[] data)
        {
            List<double> idOfNodesOrElements = new List<double>();
            int numberOfMembers = (int)data[0] - 5;//The indexer 0 is the total number of record on GSETMEMB, including NGNAM
            bool success = false;
            for (int i = 0; i < numberOfMembers; i++)
            {
                if (lookup.TryGetValue((int)data[i + 5], out int subModelNumber))
                {
                    idOfNodesOrElements.Add(subModelNumber);
                    success = true;
                }
            }
            // A set with no kept member is dropped and does not advance its set's counter.
            if (!success)
            {
                return false;
            }
            idOfNodesOrElements.Sort();

            //Check for duplicate in the set.
            if (idOfNodesOrElements.Count != idOfNodesOrElements.Distinct().Count())
            {
                throw new InvalidOperationException("Duplicate elements in set");
            }

            // The first surviving record of a set gets sequence 1 at index 2, the next one 2, and
            // so on.
            int setReference = (int)data[1];
            if (numberOfSetsOnKey.ContainsKey(setReference))
            {
                ++numberOfSetsOnKey[setReference];
            }
            else
            {
                numberOfSetsOnKey[setReference] = 1;
            }

            double[] newData = new double[5 + idOfNodesOrElements.Count];
            newData[0] = idOfNodesOrElements.Count + 5;
            newData[1] = setReference;
            newData[2] = numberOfSetsOnKey[setReference];
            newData[3] = (double)data[3];
            newData[4] = (double)data[4];
            for (int i = 0; i < idOfNodesOrElements.Count; ++i)
            {
                newData[i + 5] = idOfNodesOrElements[i];
            }
            data = newData;
            return success;
        }

        /// <summary>
        /// Rebuilds SCONMESH as [length, IRCON, NUMFER] followed by, for each FeRep with a kept
        /// member, TYPREP, count and renumbered ids. E.g. one FeRep of TYPREP 2 with elements 40
        /// and 9, where only 40→1 is kept, gives [6, ircon, 1, 2, 1, 1].
        /// </summary>
        private bool UpdateSCONMESH(ref double[] data)
        {
            List<int> newData = new List<int>();

            //Total length
            newData.Add(3);

            //Concept reference number
            Sconmesh sconmesh = new Sconmesh();
            sconmesh.Initialize(data);
            newData.Add(sconmesh.Ircon);

            //Number of FeReps
            newData.Add(0);//NUMFER, number of Ferep
            foreach (FeRep feRep in sconmesh.ListOfFeRep)
            {
                List<int> idReferences = new List<int>();
                if (feRep.Typrep == 1)
                {
                    foreach (var nodeNumberInternal in feRep.Ferep)
                    {
                        if (this.originalToSubModelNodeNumberInternal.TryGetValue(nodeNumberInternal, out int newNodeNumber))
                        {
                            idReferences.Add(newNodeNumber);
                        }
                    }
                }
                else if (feRep.Typrep == 2)
                {
                    foreach (var elementNumberInternal in feRep.Ferep)
                    {
                        if (this.originalToSubModelElementNumberInternal.TryGetValue(elementNumberInternal, out int newElementNumber))
                        {
                            idReferences.Add(newElementNumber);
                        }
                    }
                }

                if (idReferences.Count > 0)
                {
                    newData[0] = newData[0] + 2 + idReferences.Count;//Adds up the total number of record
                    newData[2]++;//NUMFER, number of Ferep

                    newData.Add(feRep.Typrep);//FeRep is saved as TYPREP, NUMBEY and NEWEY
                                              //NUMBEY, is replaced with the number of node or element of interest
                    newData.Add(idReferences.Count);
                    newData.AddRange(idReferences);
                }
            }
            //Convert newData to double and return.
            data = newData.Select(x => (double)x).ToArray();
            // True only when at least one FeRep survived, since an empty record keeps length 3.
            return data[0] > 3;
        }

        /// <summary>
        /// The element number sits at index 1, 2 or 5 depending on data type. These three fatigue
        /// data types are always dropped, and names not listed pass through unchanged.
        /// </summary>
        private bool ReplaceInternalElementNumber(string standardizedName, ref double[] data)
        {
            switch (standardizedName)
            {
                case CoreDefinitions.NAMEPVFATDAM:
                case CoreDefinitions.NAMERVFATDMG:
                case CoreDefinitions.NAMERVFATPRP:
                    return false;

                case CoreDefinitions.NAMEBAHAMAS:
                case CoreDefinitions.NAMEGELREF1:
                case CoreDefinitions.NAMEWHYCOEL:
                case CoreDefinitions.NAMEWHYPREL:
                    return this.ReplaceInternalElementNumber(ref data, 1);

                case CoreDefinitions.NAMERVFATDAM:
                case CoreDefinitions.NAMERVSTRAIN:
                case CoreDefinitions.NAMERVELNFOR:
                case CoreDefinitions.NAMERVSTRESS:
                case CoreDefinitions.NAMEBEDRAG1:
                case CoreDefinitions.NAMEBEMASS1:
                case CoreDefinitions.NAMEBEWAKIN:
                case CoreDefinitions.NAMEBEWALO1:
                case CoreDefinitions.NAMERDPOINTS:
                case CoreDefinitions.NAMERVFORCES:
                    return this.ReplaceInternalElementNumber(ref data, 2);

                // GELMNT1 holds the element number at index 2, the element type at 3 and its nodes
                // from index 5; the node count comes from the type. Elements outside the submodel
                // are dropped.
                case CoreDefinitions.NAMEGELMNT1:
                    int itype = (int)data[3];
                    if (this.originalToSubModelElementNumberInternal.ContainsKey((int)(data[2])))
                    {
                        int numberOfNodes = Gelmnt1.GetNumberOfNodes(itype);
                        for (int i = 0; i < numberOfNodes; ++i)
                        {
                            this.ReplaceInternalNodeNumbers(ref data, 5 + i);
                        }
                        this.ReplaceInternalElementNumber(ref data, 2);
                        return true;
                    }
                    return false;

                case CoreDefinitions.NAMEBELOAD1:
                case CoreDefinitions.NAMEBEISTE:
                case CoreDefinitions.NAMEBEUSLO:
                case CoreDefinitions.NAMEBEUVLO:
                case CoreDefinitions.NAMEBELLAX:
                case CoreDefinitions.NAMEBELLO2:
                    return this.ReplaceInternalElementNumber(ref data, 5);

                // An entry of 2 at index 3 marks an element set, which is rebuilt here; other sets
                // pass on to the node step.
                case CoreDefinitions.NAMEGSETMEMB:
                    return data[3] != 2 || this.UpdateSet(this.originalToSubModelElementNumberInternal, this.numberOfGsetmembOnElementSet, ref data);

                default:
                    return true;
            }
        }

        /// <summary>
        /// Node numbers sit at index 1, 2, both 1 and 2, or 5 depending on data type. BQDP throws,
        /// and names not listed pass through unchanged.
        /// </summary>
        private bool ReplaceInternalNodeNumbers(string standardizedName, ref double[] data)
        {
            switch (standardizedName)
            {
                case CoreDefinitions.NAMEPVFATDAM:
                    return false;//NO-OP

                case CoreDefinitions.NAMEBNBCD:
                case CoreDefinitions.NAMEBNDOF:
                case CoreDefinitions.NAMEBNMASS:
                case CoreDefinitions.NAMEGCOORD:
                    return this.ReplaceInternalNodeNumbers(ref data, 1);

                case CoreDefinitions.NAMERVNODACC:
                case CoreDefinitions.NAMERVNODVEL:
                case CoreDefinitions.NAMERVNODDIS:
                case CoreDefinitions.NAMERVNODREA:
                case CoreDefinitions.NAMEGNODE:
                case CoreDefinitions.NAMEBNWALO:
                    return this.ReplaceInternalNodeNumbers(ref data, 2);

                case CoreDefinitions.NAMEBLDEP:
                case CoreDefinitions.NAMEBNIEQ:
                    return this.ReplaceInternalNodeNumbers(ref data, 1, 2);

                case CoreDefinitions.NAMEBNDISPL:
                case CoreDefinitions.NAMEBNACCLO:
                case CoreDefinitions.NAMEBNINCO:
                case CoreDefinitions.NAMEBNLOAX:
                case CoreDefinitions.NAMEBNLOAD:
                case CoreDefinitions.NAMEBNTEMP:
                    return this.ReplaceInternalNodeNumbers(ref data, 5);

                case CoreDefinitions.NAMEBQDP:
                    throw new NotSupportedException();

                case CoreDefinitions.NAMEGSETMEMB:
                    // Only node sets, marked by 1 at index 3, are rebuilt here; element sets
                    // already rebuilt carry 2 and pass through.
                    return data[3] != 1 || this.UpdateSet(this.originalToSubModelNodeNumberInternal, this.numberOfGsetmembOnNodeSet, ref data);

                default:
                    return true;
            }
        }

        #endregion Helpers
    }
}
