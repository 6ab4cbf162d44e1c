/*
 * Serves unit-response results from a SIF-family file through an ISifDataReader that works in its
 * own temporary directory, behind the IDataSource interface. The constructor opens the model,
 * reads counts and requires six dofs on every node. It then caches per-case metadata, a complex
 * flag per case, the RDNODREA component maps and the nodes that have reactions. Per-case queries
 * read single cards under a lock, slice the values out of the card data and place them in the
 * caller's span. All-case queries call a per-case query for each case and lay the results out as
 * consecutive blocks. Dispose closes the reader and removes the temporary directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.RecTool.Commons;
using MELVENIX.Sesam.RecTool.Sif;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.IO;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    public class DataSourceSIN : IDataSource, IDisposable
    {
        private readonly ISifDataReader reader;
        /// <summary>
        /// A GUID-named folder relative to the current directory, created per instance so that
        /// several sources do not share reader work files.
        /// </summary>
        private readonly string tempdir;
        
        /// <summary>
        /// Indexed by internal result case id minus one; true when that case's RDRESREF card marks
        /// it complex.
        /// </summary>
        private readonly bool[] complexCases;
        private readonly int[] nodesWithReactionForces;
        private readonly bool hasAComplexCase;
        /// <summary>
        /// Serializes every read made through the shared reader after construction.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// Maps each RDNODREA id (Irrea) to its record, which lists the dof components that a
        /// reaction card holds.
        /// </summary>
        private readonly Dictionary<int, Rdnodrea> resultCaseToRdnodrea = new Dictionary<int, Rdnodrea>();
        private readonly List<ResultCaseMetadata> resultCaseMetadata = new List<ResultCaseMetadata>();

        public int NodalDataBlockSize { get; private set; }

        public DataSourceSIN(string filePath)
        {
            tempdir = Guid.NewGuid().ToString();
            
            Directory.CreateDirectory(tempdir);

            this.reader = SesamDataFactory.CreateReader(tempdir, filePath);
            
            if (reader == null)
            {
                throw new Exception("Could not create reader for file " + filePath);
            }

            // A nonzero return from CreateModel is treated as failure, and the constructor throws
            // before any counts are read.
            if (reader.CreateModel() != 0)//initializes servers
            {
                throw new Exception("Unable to create model for file " + filePath);
            }

            // Card names are padded with spaces to eight characters, which is how the reader keys
            // them.
            this.NumberOfElements = (int)reader.GetCount("GELMNT1 ");
            this.NumberOfNodes = (int)reader.GetCount("GNODE   ");
            this.NumberOfResultCases = (int)reader.GetCount("RDRESREF");

            // Must run before anything that uses NumberOfDofsPerNode, since only this call sets
            // it.
            ValidateNumberOfDofsOnNodes();
            
            resultCaseMetadata = GetAllResultCaseMetadataInternal();
            complexCases = BuildComplexResultCasesArray(resultCaseMetadata);
            
            resultCaseToRdnodrea = BuildResultCaseToRdnodreaMap();
            nodesWithReactionForces = GetNodesWithReactionForces();

            hasAComplexCase = complexCases.Any(c => c);
            
            // Every case gets the widest block when any case is complex. For example, 6 dofs, 10
            // cases and one complex case give 12 × 10 = 120 doubles.
            NodalDataBlockSize = (hasAComplexCase ? 2 * NumberOfDofsPerNode : NumberOfDofsPerNode) * NumberOfResultCases;
            
            FileName = Path.GetFileName(filePath);
        }

        private bool[] BuildComplexResultCasesArray(IEnumerable<ResultCaseMetadata> metadataList)
        {
            bool[] complexCases = new bool[this.NumberOfResultCases];
            foreach (var metadata in metadataList)
            {
                // Assumes each Ires lies in 1..NumberOfResultCases; any other value throws
                // IndexOutOfRangeException.
                complexCases[metadata.ResultCaseIdInternal - 1] = metadata.Complex;
            }
            return complexCases;
        }

        public string FileName { get; private set; }

        public PrecomputeDataStorageOrder StorageOrder => PrecomputeDataStorageOrder.ResultCaseMajor;

        public int NumberOfNodes { get; private set; }

        public int NumberOfElements { get; private set; }

        public int NumberOfDofsPerNode { get; set; }

        public int NumberOfResultCases { get; private set; }

        public static bool IsSupportedFileExtension(string fileExtension)
        {
            return string.Equals(fileExtension, ".sif", StringComparison.OrdinalIgnoreCase)
                   || string.Equals(fileExtension, ".sin", StringComparison.OrdinalIgnoreCase)
                   || string.Equals(fileExtension, ".fem", StringComparison.OrdinalIgnoreCase);
        }

        public IEnumerable<int> GetNodesInternalWithReactionForces()
        {
            return nodesWithReactionForces;
        }

        public bool TryGetNodalDisplacement(int resultCase, int nodeNumber, double[] displacement)
        {
            // The array overloads only wrap the array as a span and forward to the span versions.
            return TryGetNodalDisplacement(resultCase, nodeNumber, displacement.AsSpan());
        }
        
        public bool TryGetNodalDisplacement(int resultCase, int nodeNumber, Span<double> displacement)
        {
            List<ISifData> sifData;
            lock (lockObject)
            {
                // Each RVNODDIS card is looked up by result case and node number.
                sifData = reader.ReadData("RVNODDIS", resultCase, nodeNumber);
            }
            var numberOfResultsPerCase = GetNodalDataLengthForResultCase(resultCase);
            // The values start after the first five entries of the card. With 6 dofs, a real case
            // needs at least 11 entries and a complex case at least 17; a missing or shorter card
            // returns false.
            if (sifData.Count == 0 || sifData[0].Data.Length < 5 + numberOfResultsPerCase)
            {
                return false;
            }

            // Copies the case's own width, so a real case fills only the first NumberOfDofsPerNode
            // slots of the destination.
            sifData[0].Data.AsSpan(5, numberOfResultsPerCase).CopyTo(displacement);
            return true;
        }

        public bool TryGetNodalReactionForce(int resultCase, int nodeNumber, double[] reaction)
        {
            return TryGetNodalReactionForce(resultCase, nodeNumber, reaction.AsSpan());
        }
        
        public bool TryGetNodalReactionForce(int resultCase, int nodeNumber, Span<double> reaction)
        {
            // The card's complex flag decides both how Rvnodrea parses the data and how values are
            // placed below.
            bool isComplex = CaseIsComplex(resultCase);
            var nodalDataLengthForResultCase = GetNodalDataLengthForResultCase(resultCase);
            List<ISifData> sifdata;
            lock (lockObject)
            {
                // A node with no RVNODREA card for this case returns false, and the destination is
                // left as it was.
                sifdata = reader.ReadData("RVNODREA", resultCase, nodeNumber);
            }

            if (sifdata == null || sifdata.Count == 0)
            {
                return false;
            }
            var rvnodrea = new Rvnodrea(isComplex ? 1 : 0);
            rvnodrea.Initialize(sifdata[0].Data);
            // Irrea on the card selects which dofs are present; only those slots are written, and
            // the rest of the destination keeps its previous values.
            int[] displacementComponents = GetReactionForceComponents(rvnodrea.Irrea);

            if (isComplex)
            {
                for (int i = 0; i < displacementComponents.Length; i++)
                {
                    // Component c goes to the pair at 2c and 2c+1. For example, components 1 and 3
                    // become indices 0 and 2, so slots 0, 1, 4 and 5 are written.
                    reaction[2 * displacementComponents[i]] = rvnodrea.Real[i];
                    reaction[2 * displacementComponents[i] + 1] = rvnodrea.Imag[i];
                }
            }
            else
            {
                for (int i = 0; i < displacementComponents.Length; i++)
                {
                    reaction[displacementComponents[i]] = rvnodrea.Real[i];
                }
            }

            return true;
        }

        public bool TryGetLoadSum(int resultCase, double[] loadSum)
        {
            return TryGetLoadSum(resultCase, loadSum.AsSpan());
        }
        
        public bool TryGetLoadSum(int resultCase, Span<double> loadSum)
        {
            var nodalDataLengthForResultCase = GetNodalDataLengthForResultCase(resultCase);
            // The card must hold three leading entries before the summed values. For 6 dofs, a
            // real case needs 9 entries and a complex case needs 15.
            int numberOfExpectedResults = nodalDataLengthForResultCase + 3;
            
            List<ISifData> sifdata;
            lock (lockObject)
            {
                sifdata = reader.ReadData("RSUMLOAD", resultCase);
            }
            if (sifdata !=null && sifdata.Count > 0 && sifdata[0].Data.Length >= numberOfExpectedResults)
            {
                if (sifdata[0].Data.Length >= numberOfExpectedResults)
                {
                    // Skips those three leading entries and copies only the case's own width.
                    sifdata[0].Data.AsSpan(3, nodalDataLengthForResultCase).CopyTo(loadSum);
                }
                return true;
            }
            return false;
        }
        
        public bool TryGetNodalDisplacementAllResultCases(int nodeNumber, double[] displacement)
        {
            return TryGetNodalDisplacementAllResultCases(nodeNumber, displacement.AsSpan());
        }
        
        public bool TryGetNodalDisplacementAllResultCases(int nodeNumber, Span<double> displacement)
        {
            // Fails as a whole if any case has no displacement card; blocks for earlier cases are
            // already written by then.
            return TryFillAllResultCases(displacement, (resultCase, values) => TryGetNodalDisplacement(resultCase, nodeNumber, values));
        }

        public bool TryGetNodalReactionForceAllResultCases(int nodeNumber, double[] reaction)
        {
            return TryGetNodalReactionForceAllResultCases(nodeNumber, reaction.AsSpan());
        }
        
        public bool TryGetNodalReactionForceAllResultCases(int nodeNumber, Span<double> reaction)
        {
            // Because TryGetNodalReactionForce returns false when a case has no card, a node
            // without reactions in any one case makes this call return false.
            return TryFillAllResultCases(reaction, (resultCase, values) => TryGetNodalReactionForce(resultCase, nodeNumber, values));
        }

        private delegate bool TryFillResultCase(int resultCase, Span<double> values);

        /// <summary>
        /// Fills one block a result case, in the layout of the memory-mapped format: the dofs of a case, as
        /// real/imaginary pairs when any case of the database is complex (a real case then has zero imaginary parts).
        /// </summary>
        private bool TryFillAllResultCases(Span<double> buffer, TryFillResultCase fill)
        {
            // The caller's buffer must hold NumberOfResultCases blocks of this size, which equals
            // NodalDataBlockSize.
            int blockSize = hasAComplexCase ? 2 * NumberOfDofsPerNode : NumberOfDofsPerNode;
            // Sized for the widest case, so a complex per-case read fits. Clearing it on every
            // pass makes reaction components absent from a card come out as zero.
            Span<double> values = stackalloc double[2 * NumberOfDofsPerNode];
            for (int resultCase = 1; resultCase <= NumberOfResultCases; resultCase++)
            {
                values.Clear();
                if (!fill(resultCase, values))
                {
                    return false;
                }
                // Case k starts at (k-1) × blockSize. For example, with 6 dofs in a database with
                // a complex case, case 3 starts at index 24.
                var block = buffer.Slice((resultCase - 1) * blockSize, blockSize);
                if (hasAComplexCase && !complexCases[resultCase - 1])
                {
                    // Spreads a real case into pairs: values[0] goes to block[0] and block[1] is
                    // set to 0, then values[1] goes to block[2], and so on.
                    for (int dof = 0; dof < NumberOfDofsPerNode; dof++)
                    {
                        block[2 * dof] = values[dof];
                        block[2 * dof + 1] = 0;
                    }
                }
                else
                {
                    // Copies exactly one block; for a database with only real cases, this is the
                    // first NumberOfDofsPerNode values.
                    values[..blockSize].CopyTo(block);
                }
            }
            return true;
        }
        
        public bool TryGetLoadSumAllResultCases(double[] loadSum)
        {
            return TryGetLoadSumAllResultCases(loadSum.AsSpan());
        }
        
        public bool TryGetLoadSumAllResultCases(Span<double> loadSum)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<ResultCaseMetadata> GetAllResultCaseMetadata()
        {
            return resultCaseMetadata;
        }

        public void Dispose()
        {
            (reader as IDisposable)?.Dispose();
            // The temporary folder is removed only after the reader is disposed.
            DirectoryExtensions.DeleteFolder(tempdir, true, false, 5);
        }
        
        private bool CaseIsComplex(int resultCase)
        {
            return complexCases[resultCase - 1];
        }
        
        private int[] GetNodesWithReactionForces()
        {
            List<int> nodesWithReactionForces = new List<int>();
            // A node counts as having reactions only if it has an RVNODREA card in result case 1.
            // Nodes are visited in ascending order, so the result is sorted ascending.
            for (int nodo = 1; nodo <= this.NumberOfNodes; nodo++)
            {
                List<ISifData> sifdata = reader.ReadData("RVNODREA", 1, nodo);
                if (sifdata != null && sifdata.Count > 0)
                {
                    nodesWithReactionForces.Add(nodo);
                }
            }
            nodesWithReactionForces.Sort();

            return nodesWithReactionForces.ToArray();
        }
        
        private Dictionary<int, Rdnodrea> BuildResultCaseToRdnodreaMap()
        {
            Dictionary<int, Rdnodrea> result = new Dictionary<int, Rdnodrea>();
            
            var rdnodreas = SifHelper.ReadAll(reader, "RDNODREA");
            foreach (ISifData iSifData in rdnodreas)
            {
                var rdnodrea = new Rdnodrea();
                rdnodrea.Initialize(iSifData.Data);
                // Dictionary.Add throws ArgumentException if two RDNODREA records share the same
                // Irrea.
                result.Add(rdnodrea.Irrea, rdnodrea);
            }

            return result;
        }
        
        private double GetRdresrefHeading(Rdresref rdresref1)
        {
            // Irefty lists type codes, and Refdat holds the value at the same position. A heading
            // is the value paired with code 5; NaN is returned when that code is absent.
            int heading = Array.IndexOf(rdresref1.Irefty, /*USERECDB.REC_HEADING_POS*/ 5, 0);
            if (heading >= 0)
            {
                return rdresref1.Refdat[heading];
            }
            else
            {
                return double.NaN;
            }
        }
        
        private double GetRdresrefFrequency(Rdresref rdresref1)
        {
            // Takes the value paired with code 7 as the frequency. Unlike the heading, a missing
            // frequency gives -1 rather than NaN.
            int heading = Array.IndexOf(rdresref1.Irefty, /*USERECDB.REC_WAVE_FREQUENCY*/7, 0);
            if (heading >= 0)
            {
                return rdresref1.Refdat[heading];
            }
            else
            {
                return -1;
            }
        }
        
        private void ValidateNumberOfDofsOnNodes()
        {
            // Reads every node, so construction cost grows with the node count. The first
            // unreadable node or node with another dof code throws.
            for (int i = 1; i <= this.NumberOfNodes; i++)
            {
                var sifData = reader.ReadData("GNODE   ", i);
                if (sifData == null || sifData.Count == 0)
                {
                    throw new Exception("Could not read node with internal node number " + i);
                }

                var node = new Gnode(sifData[0].Data, false);

                // Any node whose Odof differs from 123456 is rejected, so every accepted node
                // carries six dofs.
                if (node.Odof != 123456)
                {
                    throw new Exception("Only 6 dof nodes are supported.");
                }

                // Stays 0 when the model has no nodes, since the assignment happens only inside
                // the loop.
                NumberOfDofsPerNode = 6;
            }
        }
        
        private List<ResultCaseMetadata> GetAllResultCaseMetadataInternal()
        {
            List<ResultCaseMetadata> metadataList = new List<ResultCaseMetadata>();
            
            List<ISifData> sifData;
            lock (lockObject)
            {
                // Internal ids come from each card's Ires, so the list keeps the reader's order,
                // which need not be sorted by id.
                sifData = SifHelper.ReadAll(this.reader, "RDRESREF");
            }

            foreach (var data in sifData)
            {
                var card = new Rdresref(data.Data);

                var metadata = new ResultCaseMetadata()
                {
                    ResultCaseIdInternal = card.Ires,
                    ResultCaseIdExternal = card.Ieres,
                    WaveDirectionRad = GetRdresrefHeading(card),
                    Frequency = GetRdresrefFrequency(card),
                    Complex = (card.Icompl == 1)
                };

                metadataList.Add(metadata);
            }
            
            return metadataList;
        }
        
        private int[] GetReactionForceComponents(int irrea)
        {
            Rdnodrea readnodReac;
            if (resultCaseToRdnodrea.TryGetValue(irrea, out readnodReac))
            {
                var rdnodreaComps = readnodReac.Icomp;
                var result = new int[rdnodreaComps.Length];
                
                for (int i = 0; i < rdnodreaComps.Length; i++)
                {
                    // RDNODREA component numbers are one-based; subtracting one gives the
                    // destination index used for reaction placement.
                    result[i] = rdnodreaComps[i] - 1;
                }

                return result;
            }
            // A reaction card whose Irrea has no matching RDNODREA record throws rather than
            // returning false.
            throw new Exception("Could not find reaction force components for irrea " + irrea);
        }

        private int GetNodalDataLengthForResultCase(int resultCaseId)
        {
            // The width depends on this case alone, unlike the all-case blocks, which are widened
            // whenever any case is complex.
            if(complexCases[resultCaseId - 1] == false)
                return NumberOfDofsPerNode;

            return 2 * NumberOfDofsPerNode;
        }
    }
}
