using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Sestra.Utilities
{
	/// <summary>
	/// Transforms nodal displacements from local to global coordinates
	/// </summary>
	public interface IDisplacementTransformer
	{
		/// <summary>
		/// Check if the node has a transformation defined
		/// </summary>
		/// <param name="internalNodeId">Internal node id</param>
		/// <returns>True if the node has a transformation</returns>
		bool HasTransformation(int internalNodeId);

		/// <summary>
		/// Get the displacements of a node in global coordinates
		/// </summary>
		/// <param name="displacementsInLocalCoordinates">Displacements in local coordinates</param>
		/// <param name="internalNodeId">Internal node id</param>
		/// <returns>Displacements in global coordinates</returns>
		double[] GetDisplacementsInGlobalCoordinates(double[] displacementsInLocalCoordinates, int internalNodeId);
	}

	/// <summary>
	/// Displacement transformer using the transformation matrices (BNTRCOS) referenced
	/// by the nodes (BNDOF). Nodes without a transformation are returned unchanged.
	/// </summary>
	public class DisplacementTransformer : IDisplacementTransformer
	{
		/// <summary>
		/// The key is TRANSNO. Adding the same TRANSNO twice throws through Dictionary.Add.
		/// </summary>
		private Dictionary<int, Bntrcos> transoToBntrcos;
		/// <summary>
		/// The key is the node number. A second BNDOF for the same node throws through
		/// Dictionary.Add.
		/// </summary>
		private Dictionary<int, Bndof> nodeToBndof;

		/// <summary>
		/// Create an empty displacement transformer
		/// </summary>
		public DisplacementTransformer()
		{
			transoToBntrcos = new Dictionary<int, Bntrcos>();
			nodeToBndof = new Dictionary<int, Bndof>();
		}

		/// <summary>
		/// Add a Bntrcos record
		/// </summary>
		/// <param name="bntrcos">Record to add</param>
		public void AddBntrcos(Bntrcos bntrcos)
		{
			transoToBntrcos.Add(bntrcos.Transno, bntrcos);
		}

		/// <summary>
		/// Add a Bndof record
		/// </summary>
		/// <param name="bndof">Record to add</param>
		public void AddBndof(Bndof bndof)
		{
			nodeToBndof.Add(bndof.Nodeno, bndof);
		}

		/// <inheritdoc />
		public double[] GetDisplacementsInGlobalCoordinates(double[] displacementsInLocalCoordinates, int internalNodeId)
		{
			// Return immediately if the node has no transformation matrix
			if (!nodeToBndof.TryGetValue(internalNodeId, out Bndof bndof))
				return displacementsInLocalCoordinates;

			// This is a new array, so the caller's local vector is never changed. A node without
			// BNDOF gets its own input array back instead.
			double[] displacementsInGlobalCoordinates = new double[displacementsInLocalCoordinates.Length];

			// Translations, at indices 0 to 2, always use TransDis. If that matrix is missing, the
			// call throws rather than returning partly filled output.
			if (transoToBntrcos.TryGetValue(bndof.TransDis, out Bntrcos bntrcosTrans))
			{
				TransformVector(bntrcosTrans.GetTransformation(), displacementsInLocalCoordinates, displacementsInGlobalCoordinates, 0);
			}
			else
			{
				// The new array is zero-filled and discarded here, so no partial result escapes.
				throw new Exception($"The node with internal id {internalNodeId} has a specified " +
					$"transformation (BNDOF) but the transformation matrix (BNTRCOS) with TRANSNO {bndof.TransDis} could not be found.");
			}

			// Rotations are transformed only for a six-entry vector. Any other length leaves every
			// entry after the third at zero.
			if (displacementsInLocalCoordinates.Length == 6)
			{
				if (transoToBntrcos.TryGetValue(bndof.TransRot, out Bntrcos bntrcosRot))
				{
					// Rotations use their own matrix, TransRot, which may differ from the one used
					// for translations.
					TransformVector(bntrcosRot.GetTransformation(), displacementsInLocalCoordinates, displacementsInGlobalCoordinates, 3);
				}
				else
				{
					throw new Exception($"The node with internal id {internalNodeId} has a specified " +
						$"transformation (BNDOF) but the transformation matrix (BNTRCOS) with TRANSNO {bndof.TransRot} could not be found.");
				}
			}

			return displacementsInGlobalCoordinates;
		}

		/// <inheritdoc />
		public bool HasTransformation(int internalNodeId)
		{
			return nodeToBndof.ContainsKey(internalNodeId);
		}

		private void TransformVector(double[] transformationMatrixRowMajor, double[] vectorIn, double[] vectorOut, int vectorStartIndex)
		{
			for (int row = 0; row < 3; row++)
			{
				// Each entry is reset before being accumulated, so this does not depend on the
				// array starting at zero.
				vectorOut[row + vectorStartIndex] = 0;
				for (int col = 0; col < 3; col++)
				{
					// The matrix is read row-major, so out[r] = sum over c of M[3r+c] * in[c],
					// offset by vectorStartIndex. For example, the identity matrix leaves the
					// vector unchanged.
					vectorOut[row + vectorStartIndex] += (transformationMatrixRowMajor[col + row * 3]) * vectorIn[col + vectorStartIndex];
				}
			}
		}
	}
}
