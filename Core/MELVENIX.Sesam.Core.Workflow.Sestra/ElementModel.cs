/*
 * Loads a FEM file through a SIF data reader and keeps in-memory lookups built from it:
 * internal/external id maps for elements and nodes, the material of each element, and named
 * element and node sets. Open checks that the file exists and then runs the private constructor.
 * The constructor reads IDENT, materials, elements with their GELREF1 records, nodes, set names
 * and set members, all before the reader is disposed. No method here changes that state after
 * construction, so the query methods only look up or scan those dictionaries, and their order of
 * calls does not matter.
 */
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping;
using MELVENIX.Sesam.Core.Workflow.Sestra.Listeners;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.NodeMapping;
using MELVENIX.Sesam.Core.Workflow.Sestra.Utilities;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.IO;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MELVENIX.Sesam.Core.Workflow.Sestra
{
    public class ElementModel : IElementSets, IElementSelector, INodeSets
    {
        /// <summary>
        /// Maps each set name to its sorted, distinct internal element ids. It is built only from
        /// GSETMEMB records of type 2 whose group number has a TDSETNAM name.
        /// </summary>
        private readonly Dictionary<string, List<int>> elementsInternalByElementSetName;
        /// <summary>
        /// Same shape as the element sets, built from GSETMEMB records of type 1.
        /// </summary>
        private readonly Dictionary<string, List<int>> nodesInternalByNodeSetName;
        /// <summary>
        /// The value is null when the element's GELREF1 material number has no MISOSEL record.
        /// </summary>
        private readonly IDictionary<int, Material> materialByInternalElementIdLookup;


        private ElementModel(string femFilePath)
        {
            List<(int internalElement, Material material)> elementMaterials = [];

            List<(int internalId, int externalId)> elements = [];
            List<(int internalId, int externalId)> nodes = [];

            // GetRandomFileName returns a bare name, so the scratch folder is created relative to
            // the current working directory. It is passed to the reader factory together with the
            // FEM path.
            string tempDir = Path.GetRandomFileName();
            Directory.CreateDirectory(tempDir);
            using (ISifDataReader reader = SesamDataFactory.CreateReader(tempDir, femFilePath))
            {
                // If no .CreateModel() is called on the reader, the registration of the SifApi class types
                // will not be done, causing the .ReadAll() to throw an exception.
                int rtnVal = reader.CreateModel();
                // A nonzero return counts as failure, and nothing is read from the file in that
                // case.
                if (rtnVal != 0)
                {
                    throw new Exception($"Failed to create model from FEM file {femFilePath}");
                }

                // Always read the IDENT first
                reader.SetFirstTimeReadAll("IDENT   ");
                // Record names are padded to eight characters, as for every record read in this
                // file, and each ReadAll is preceded by SetFirstTimeReadAll with the same name.
                var identList = reader.ReadAll("IDENT   ");
                if (!identList.Any())
                {
                    throw new Exception($"No IDENT records found in FEM file {femFilePath}");
                }

                // Only the first IDENT record is used, and its Seltyp becomes SuperElementNumber.
                Ident ident = new(identList.First().Data, false);
                SuperElementNumber = ident.Seltyp;

                // Materials are read before elements so that each element's GELREF1 material
                // number can be resolved inside the loop below.
                IDictionary<int, Material> materialById = ReadAllMaterials(reader);
                foreach ((Gelmnt1 gelmnt, Gelref1 gelref) in ReadAllElements(reader))
                {
                    if (materialById.TryGetValue(gelref.Matno, out Material? material))
                    {
                        elementMaterials.Add((gelmnt.Elno, material));
                    }
                    else
                    {
                        // The element is still kept with a null material, so GetMaterialOnInternal
                        // returns null for it.
                        elementMaterials.Add((gelmnt.Elno, null));
                    }

                    // Elements come only from ReadAllElements, which drops GELMNT1 records that
                    // lack a GELREF1, so those elements get no id mapping either.
                    elements.Add((gelmnt.Elno, gelmnt.Elnox));
                }

                foreach (Gnode node in ReadAllNodes(reader))
                {
                    nodes.Add((node.Nodeno, node.Nodex));
                }

                // Each call rereads TDSETNAM and GSETMEMB and keeps only its own set type.
                elementsInternalByElementSetName = ReadAllElementSets(reader);
                nodesInternalByNodeSetName = ReadAllNodeSets(reader);
            }

            // This runs after the using block, so the reader is disposed before its scratch folder
            // is removed.
            tempDir.DeleteFolder();
            // ToDictionary throws on a repeated key. Two elements with the same internal id, or
            // with the same external id in the reverse map, make construction fail.
            InternalToExternalElementIds = elements.ToDictionary(ie => ie.internalId, ie => ie.externalId);
            ExternalToInternalElementIds = elements.ToDictionary(ie => ie.externalId, ie => ie.internalId);
            // The same duplicate-key rule applies to node ids in both directions.
            InternalToExternalNodeIds = nodes.ToDictionary(ie => ie.internalId, ie => ie.externalId);
            ExternalToInternalNodeIds = nodes.ToDictionary(ie => ie.externalId, ie => ie.internalId);

            // Holds one entry per element that has a GELREF1, keyed by internal id.
            materialByInternalElementIdLookup = elementMaterials.ToDictionary(em => em.internalElement, em => em.material);
        }

        #region Properties
        public int SuperElementNumber { get; }
        public IDictionary<int, int> InternalToExternalElementIds { get; }
        public IDictionary<int, int> ExternalToInternalElementIds { get; }
        public IDictionary<int, int> InternalToExternalNodeIds { get; }
        public IDictionary<int, int> ExternalToInternalNodeIds { get; }

        #endregion


        #region Factory
        public static ElementModel Open(string femFilePath)
        {
            // The constructor is private, so this check runs before any scratch folder is created
            // or any reader is opened.
            if (!File.Exists(femFilePath))
            {
                throw new FileNotFoundException($"File does not exist: {femFilePath}");
            }

            return new ElementModel(femFilePath);
        }

        #endregion

        #region IElementSets

        /// <summary>
        /// Scans every set with List.Contains, so the cost grows with total set membership. An id
        /// that is in no set gives an empty list.
        /// </summary>
        public IEnumerable<string> FindElementSets(int internalElementId)
        {
            List<string> setNames = [];
            foreach (KeyValuePair<string, List<int>> kv in elementsInternalByElementSetName)
            {
                if (kv.Value.Contains(internalElementId))
                {
                    setNames.Add(kv.Key);
                }
            }

            return setNames;
        }

        public IEnumerable<string> FindNodeSets(int internalNodeId)
        {
            List<string> setNames = [];
            foreach (KeyValuePair<string, List<int>> kv in nodesInternalByNodeSetName)
            {
                if (kv.Value.Contains(internalNodeId))
                {
                    setNames.Add(kv.Key);
                }
            }

            return setNames;
        }

        public IEnumerable<string> GetElementSets()
        {
            // Returns the live key collection of the set dictionary, not a copy.
            return elementsInternalByElementSetName.Keys;
        }

        /// <summary>
        /// Gets all internal element Ids in the requested element sets.
        /// </summary>
        /// <param name="elementSets">Element sets</param>
        /// <returns>Internal element ids</returns>
        public IEnumerable<int> GetElementsInternalInSets(IEnumerable<string> elementSets)
        {
            // Runs lazily when enumerated. Unknown set names are skipped, and an id in several
            // requested sets is yielded once for each set.
            foreach (string setName in elementSets)
            {
                if (elementsInternalByElementSetName.TryGetValue(setName, out List<int> elements))
                {
                    foreach (int ei in elements)
                    {
                        yield return ei;
                    }
                }
            }
        }

        #endregion

        #region IElementSelector
        public IEnumerable<int> GetExternalElementIds(IEnumerable<int> internalElementIds)
        {
            foreach (int ei in internalElementIds)
            {
                // Ids without a mapping are skipped silently, so the result can be shorter than
                // the input and its positions need not line up with it.
                if (InternalToExternalElementIds.TryGetValue(ei, out int external))
                {
                    yield return external;
                }
            }
        }

        /// <summary>
        /// Gets the material defined for the element with the given internal id.
        /// </summary>
        /// <param name="internalElementId"></param>
        /// <returns></returns>
        public Material GetMaterialOnInternal(int internalElementId)
        {
            // Returns null both when the id is unknown and when the element was stored with a null
            // material.
            if (!materialByInternalElementIdLookup.TryGetValue(internalElementId, out Material material))
            {
                return null;
            }

            return material;
        }

        public IEnumerable<int> GetExternalElementIds()
        {
            // These keys cover every element that had a GELREF1 record.
            return ExternalToInternalElementIds.Keys;
        }

        #endregion

        #region Element and node sets
        /// <summary>
        /// Dictionary of all set names by their internal id (group number).
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private IDictionary<int, string> ReadAllSetNames(ISifDataReader reader)
        {
            Dictionary<int, string> setNames = [];

            reader.SetFirstTimeReadAll("TDSETNAM");

            var sifSetNames = reader.ReadAll("TDSETNAM");
            foreach (ISifData t in sifSetNames)
            {
                // The group number is taken from field 1 of the record and the name from the first
                // text entry. TryAdd keeps the first name if a group number repeats.
                setNames.TryAdd((int)t.Data[1], t.TextList[0]);
            }

            return setNames;
        }

        private Dictionary<string, List<int>> ReadAllSets(ISifDataReader reader, int setType)
        {
            // Get all set names
            IDictionary<int, string> setNameByIstref = ReadAllSetNames(reader);

            Dictionary<string, List<int>> elementIdsBySetname = [];
            reader.SetFirstTimeReadAll("GSETMEMB");
            var sifSetMembers = reader.ReadAll("GSETMEMB");
            foreach (ISifData t in sifSetMembers)
            {
                Gsetmemb gsetmemb = new(t.Data);
                // 1 - node set, 2 - element set
                if (gsetmemb.Istype != setType)
                {
                    continue;
                }

                // Members of groups that have no TDSETNAM name are dropped.
                if (!setNameByIstref.TryGetValue(gsetmemb.Isref, out string setName))
                {
                    continue;
                }

                // Several GSETMEMB records with the same name, including different group numbers
                // that share a name, are merged into one list.
                if (!elementIdsBySetname.TryGetValue(setName, out List<int>? value))
                {
                    elementIdsBySetname[setName] = new List<int>(gsetmemb.Irmemb);
                    continue;
                }

                value.AddRange(gsetmemb.Irmemb);
            }

            Dictionary<string, List<int>> toReturn = [];
            foreach (KeyValuePair<string, List<int>> kv in elementIdsBySetname)
            {
                // Return ordered (by element id) and distinct (by element id) list.
                toReturn[kv.Key] = kv
                    .Value
                    .Distinct()
                    .OrderBy(id => id)
                    .ToList();
            }

            return toReturn;
        }


        /// <summary>
        /// Creates a dictionary with element ids that are part of a named set. The
        /// key is the set name and the value is the list of element ids of the elements.
        /// The element ids are internal ids.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private Dictionary<string, List<int>> ReadAllElementSets(ISifDataReader reader)
        {
            // Element sets are GSETMEMB records of type 2.
            return ReadAllSets(reader, setType: 2);
        }

        private Dictionary<string, List<int>> ReadAllNodeSets(ISifDataReader reader)
        {
            // Node sets are GSETMEMB records of type 1.
            return ReadAllSets(reader, setType: 1);
        }


        private IDictionary<int, Material> ReadAllMaterials(ISifDataReader reader)
        {
            Dictionary<int, Material> materialById = [];
            reader.SetFirstTimeReadAll("MISOSEL ");
            var misoSelData = reader.ReadAll("MISOSEL ");
            foreach (ISifData misoSelSifData in misoSelData)
            {
                Misosel misoSel = new(misoSelSifData.Data, false);
                // G is derived from Young's modulus and Poisson's ratio, e.g. E = 210000 and ν =
                // 0.3 give G = 210000 / 2.6 ≈ 80769.2. GammaM is set to 1.0 for every material
                // rather than read from the record.
                Material material = new()
                {
                    Id = misoSel.Matno,
                    E = misoSel.Young,
                    G = misoSel.Young / (2.0 * (1.0 + misoSel.Poiss)),
                    fy = misoSel.Yield,
                    GammaM = 1.0,
                    PoissonRatio = misoSel.Poiss,
                };
                // Dictionary.Add throws if two MISOSEL records share a material number.
                materialById.Add(material.Id, material);
            }

            return materialById;
        }

        /// <summary>
        /// This is lazy, so ReadAll runs only when enumerated, which the constructor does inside
        /// its using block while the reader is open.
        /// </summary>
        private IEnumerable<Gnode> ReadAllNodes(ISifDataReader reader)
        {
            reader.SetFirstTimeReadAll("GNODE   ");
            var gnodes = reader.ReadAll("GNODE   ");
            foreach (ISifData t in gnodes)
            {
                yield return new Gnode(t.Data, false);
            }
        }

        /// <summary>
        /// This is also lazy. Both record lists are read on first enumeration, while the reader is
        /// still open.
        /// </summary>
        private IEnumerable<(Gelmnt1 gelmnt1, Gelref1 gelref1)> ReadAllElements(ISifDataReader reader)
        {
            List<ISifData> gelmnt1s = [];
            reader.SetFirstTimeReadAll("GELMNT1 ");
            gelmnt1s = reader.ReadAll("GELMNT1 ");
            
            List<ISifData> gelref1s = [];
            reader.SetFirstTimeReadAll("GELREF1 ");
            gelref1s = reader.ReadAll("GELREF1 ");
            // Link element number to its GELREF1 record
            Dictionary<int, double[]> gelrefByElementNumber = [];
            foreach (ISifData elref1SifData in gelref1s)
            {
                // The key is field 1 of the GELREF1 record. A later record with the same element
                // number overwrites the earlier one.
                gelrefByElementNumber[(int)elref1SifData[1]] = elref1SifData.Data;
            }

            foreach (ISifData elmnt1SifData in gelmnt1s)
            {
                Gelmnt1 gelmnt1 = new(elmnt1SifData.Data, false);
                // GELMNT1 records with no matching GELREF1 are not yielded.
                if (gelrefByElementNumber.TryGetValue(gelmnt1.Elno, out double[] gelref))
                {
                    // Gelref1 is decoded using the element's type and node count, both taken from
                    // the GELMNT1 record.
                    yield return (gelmnt1, new Gelref1(gelmnt1.Eltyp, gelmnt1.Nodin.Length, gelref, false));
                }
            }
        }

        #endregion
    }
}
