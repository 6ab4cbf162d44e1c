/*
 * Opens a SIF model file through a reader that works in a fresh folder named by a new GUID, which
 * is created under the current working directory. The constructor fails if the model cannot be
 * built. It then stores the element and node counts and builds a per-node table of local
 * coordinate transformations. Queries about elements, nodes, sections and materials are passed on
 * to SifHelper with the shared reader. Section and material records are copied into this library's
 * own types. Dispose releases the reader and deletes the working folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.Sif.Ellib.Cpp;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.IO;
using MELVENIX.Sesam.RecTool.Sif;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    public class ModelData : IModelData, IDisposable
    {
        private ISifDataReader reader;
        private readonly string dirName;
        private readonly Dictionary<int, double[]> nodesWithLocalCoordinateSystem = new();

        public ModelData(string fileName)
        {
            // The folder name is unique per instance, so several models can be open at once
            // without sharing a working folder.
            dirName = Guid.NewGuid().ToString();
            Directory.CreateDirectory(dirName);

            var sifDataReader = SesamDataFactory.CreateReader(dirName, fileName);
            // Any nonzero return is treated as failure; the folder created above is only removed
            // by Dispose.
            int error = sifDataReader.CreateModel();
            if (error != 0)
            {
                throw new Exception("Unable to create mock model for file " + fileName);
            }

            // The reader must be assigned here before the counts and transformations are read,
            // because those helpers read through the field and not the local variable.
            this.SetModelDataReader(sifDataReader);

            FileName = fileName;
        }

        public int NumberOfNodes { get; private set; }
        public int NumberOfElements { get; private set; }

        public string FileName { get; private set; }

        private void SetModelDataReader(ISifDataReader reader)
        {
            this.reader = reader;
            this.NumberOfElements = GetNumberOfElements();
            this.NumberOfNodes = GetNumberOfNodes();
            this.InitializeTransformations();
        }

        private void InitializeTransformations()
        {
            // Only nodes that have a BNDOF record get an entry. Record names are passed padded
            // with spaces to eight characters.
            foreach (var bndofData in SifHelper.ReadAll(reader, "BNDOF   "))
            {
                var bndof = new Bndof(bndofData.Data, false);
                // One transformation is stored per node, so a node whose displacement and rotation
                // transformation numbers differ is rejected rather than storing only one of them.
                if (bndof.TransDis != bndof.TransRot)
                {
                    throw new Exception($"For a node with local coordinate system the transformation for displacements and rotations must be the same. This is not the case for node (internal) {bndof.Nodeno}");
                }

                // The BNTRCOS record is looked up by the transformation number from the BNDOF
                // record. A missing record is an error, not a node without a transformation.
                var data = reader.ReadData("BNTRCOS ", new long[] { bndof.TransDis });
                if (data == null || data.Count == 0)
                {
                    throw new Exception($"No local coordinate system found for node (internal) {bndof.Nodeno}");
                }

                var tr = new Bntrcos(data[0].Data, false);
                // Dictionary.Add throws if two BNDOF records name the same internal node.
                nodesWithLocalCoordinateSystem.Add(bndof.Nodeno, tr.GetTransformation());
            }
        }

        public void Dispose()
        {
            reader?.Dispose();
            if (!string.IsNullOrEmpty(dirName))
            {
                // Deletes the GUID folder created in the constructor.
                DirectoryExtensions.DeleteFolder(dirName, true, false, 5);
            }
        }

        public bool TryGetNodeNumbers(int internalElementNumber, out int[] internalNodeNumbers)
        {
            return SifHelper.TryGetNodeNumbers(reader, internalElementNumber, out internalNodeNumbers);
        }

        public List<double[]> GetNodeCoordinates(int[] internalNodeNumber)
        {
            return SifHelper.GetNodeCoordinates(reader, internalNodeNumber);
        }

        public bool TryGetNodeCoordinates(int internalElementNumber, out (double[], double[], double[]) coordinates)
        {
            return SifHelper.TryGetNodeCoordinates(reader, internalElementNumber, out coordinates);
        }

        public bool HasHinges(int internalElementNumber)
        {
            return SifHelper.HasHinges(reader, internalElementNumber);
        }

        public bool TryGetEccentricities(int internalElementNumber, out (double[], double[], double[]) eccentricities)
        {
            return SifHelper.TryGetEccentricities(reader, internalElementNumber, out eccentricities);
        }

        public bool TryGetBeamOrientation(int internalElementNumber, out (double[], double[], double[]) orientation)
        {
            return SifHelper.TryGetBeamOrientation(reader, internalElementNumber, out orientation);
        }

        public bool TryGetSection(int internalElementNumber, out Section section)
        {
            if (SifHelper.TryGetSection(reader, internalElementNumber, out var sif))
            {
                // The SIF fields map by position: Ix becomes the St. Venant torsion constant, and
                // Iyz becomes the product of inertia.
                section = new Section
                {
                    Area = sif.Area,
                    ShearCenterZ = sif.Shcenz,
                    ShearCenterY = sif.Shceny,
                    ShearAreaZ = sif.Sharz,
                    ShearAreaY = sif.Shary,
                    MomentOfInertiaY = sif.Iy,
                    MomentOfInertiaZ = sif.Iz,
                    ProductOfInertia = sif.Iyz,
                    StVenantTorsionConstant = sif.Ix
                };
                return true;
            }
            section = null;
            return false;
        }

        public bool TryGetMaterial(int internalElementNumber, out Material material)
        {
            if (SifHelper.TryGetMaterial(reader, internalElementNumber, out var sif))
            {
                material = new Material
                {
                    PoissonRatio = sif.Poiss,
                    YoungsModulus = sif.Young
                };
                return true;
            }
            material = null;
            return false;
        }

        public IEnumerable<(int, int)> GetBeamElementNumbersInternalAndType()
        {
            return SifHelper.GetBeamElementNumbersInternalAndType(reader);
        }

        /// <summary>
        /// Returns false with a null transformation for any node that had no BNDOF record.
        /// </summary>
        public bool TryGetLocalTransformation(int internalNodeNumber, out double[] transformation)
        {
            return nodesWithLocalCoordinateSystem.TryGetValue(internalNodeNumber, out transformation);
        }

        private int GetNumberOfElements()
        {
            // The record count is narrowed to int, and the result is kept in NumberOfElements.
            return (int)reader.GetCount("GELMNT1 ");
        }

        private int GetNumberOfNodes()
        {
            return (int)reader.GetCount("GNODE   ");
        }
    }
}
