/*
 * Writes unit load cases for one superelement into a SIN file. The file name is built from an
 * optional prefix, "L" and the superelement number, and the file is placed in the execution
 * folder. Each selected node or element gets six load cases, each with a unit value in one degree
 * of freedom. On disposal with the extension "sif", the data are written out as a FEM file with
 * the same base name and the SIN file is deleted.
 */
using System;
using System.IO;
using System.Linq;

using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.IO;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    public class SIFUnitLoadWriter : IDisposable
    {
        private readonly SifApi.Core.ISifDataWriter writer;
        private readonly string prefix;
        private readonly int superElementNumber;
        private readonly string extension;
        private readonly string? filePrefix;

        public SIFUnitLoadWriter(int superElementNumber, string extension, string? executionFolder = null,
        string? filePrefix = null)
        {

            // Without an execution folder, the file path is relative to the current directory.
            this.prefix = executionFolder ?? "";
            this.superElementNumber = superElementNumber;
            this.extension = extension;
            this.filePrefix = filePrefix;
            // Example: prefix "P" and superelement 3 give "PL3.SIN".
            writer = SesamDataFactory.CreateWriter(Path.Combine(prefix, (this.filePrefix ?? string.Empty) + "L" + superElementNumber + ".SIN"));
            writer.CreateTab("IDENT", new[] { 1L }, 1);
            writer.Write("IDENT", new[] { 4d, 1, 1, 3 });
        }

        public void WriteDateCard(FileUpdateTracker fileUpdateTracker)
        {
            // The DATE tab is created before the date card is written, just as the IDENT tab is
            // created in the constructor before its card.
            writer.CreateTab("DATE    ", new[] { 1L }, 1);
            writer.WriteDate(fileUpdateTracker.ProgramName, fileUpdateTracker.ProgramVersion,
            fileUpdateTracker.ProgramReleaseDate);
        }

        // NODALLOADS within the DILA additional surface elements for each lass and load case
        public void WriteUnitNodalLoads(int[] internalNodeNumbers)
        {
            if (internalNodeNumbers.Length == 0)
            {
                return;
            }

            var loadCaseNumber = 1;
            var nDOF = 6;

            // Count of bnload cards in the tab
            var considerRange = internalNodeNumbers.ToList();
            // A sorted copy leaves the caller's array untouched and makes Last() the highest node
            // number, which is used for the tab size.
            considerRange.Sort();

            // The tab holds six BNLOAD cards for each node.
            writer.CreateTab("BNLOAD  ".Trim(), new long[] { considerRange.Count * nDOF, considerRange.Last() }, 0);

            foreach (var i in considerRange)
            {
                for (var idof = 0; idof < 6; idof++)
                {
                    // Load cases are numbered in sequence across nodes: for nodes {7, 3}, node 3
                    // gets cases 1 to 6 and node 7 gets cases 7 to 12, with each next case loading
                    // the next DOF.
                    WriteUnitNodalLoads(loadCaseNumber, i, idof, nDOF);
                    loadCaseNumber++;
                }
            }
        }

        public void WriteUnitLineLoads(int[] internalElementNumbers)
        {
            if (internalElementNumbers.Length == 0)
            {
                return;
            }

            var loadCaseNumber = 1;
            var nDOF = 6;

            // Elements keep their given order, so the cases follow the array rather than the
            // element numbers.
            writer.CreateTab("BELOAD1 ".Trim(), new long[] { internalElementNumbers.Length * nDOF, internalElementNumbers.Last() }, 0);

            foreach (var i in internalElementNumbers)
            {
                for (var idof = 0; idof < 6; idof++)
                {
                    WriteUnitLineLoads(loadCaseNumber, i, idof, nDOF);
                    loadCaseNumber++;
                }
            }
        }

        // NODALLOADS within the DILA additional surface elements for each lass and load case
        private void WriteUnitNodalLoads(int loadCaseNumber, int internalNodeNumber, int dofNumber, int numberOfDofs)
        {
            //0: load case number
            //4: INODE (internal numbering)
            //5: nDOF
            //6-11: 6 DOF loads
            var data = new double[] { loadCaseNumber, 0, 0, 0, internalNodeNumber, numberOfDofs, 0, 0, 0, 0, 0, 0 };

            // Puts 1 in the slot for the DOF: dofNumber 2 sets index 8 and leaves the other five
            // loads at zero.
            data[6 + dofNumber] = 1;
            var nodeLoadCard = new Bnload(data, true);
            writer.Write(nodeLoadCard.Name, nodeLoadCard.GetLfData());
        }

        private void WriteUnitLineLoads(int loadCaseNumber, int internalElementNumber, int dofNumber,
        int numberOfDofs)
        {
            // Fill commonLoadData data array
            //0: load case number
            //3: load type
            //4: element number [Internal numbering]
            //7: nDOF = Number of DOF on specified element type
            //9-14: 6 DOF loads

            var data = new double[] { loadCaseNumber, 0, 0, 1, internalElementNumber, 0, 0, numberOfDofs, 0, 0, 0, 0, 0, 0, 0 };

            // Index 3 carries load type 1, and dofNumber 2 puts the unit load at index 11.
            data[9 + dofNumber] = 1;
            var lineLoadCard = new Beload1(data, true);
            writer.Write(lineLoadCard.Name, lineLoadCard.GetLfData());
        }

        public void Dispose()
        {
            if (extension.Equals("sif", StringComparison.InvariantCultureIgnoreCase))
            {
                // The FEM file is written while the writer is still open, and the SIN file is
                // removed only after the writer is closed.
                writer.WriteSifFile(Path.Combine(prefix, (filePrefix ?? string.Empty) + "L" + superElementNumber + ".FEM"));
                writer.Dispose();
                File.Delete(Path.Combine(prefix, (filePrefix ?? string.Empty) + "L" + superElementNumber + ".SIN"));
                return;
            }

            // With any other extension, the SIN file is kept.
            writer.Dispose();
        }
    }
}
