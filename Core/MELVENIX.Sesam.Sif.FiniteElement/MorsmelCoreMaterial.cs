using MELVENIX.Sesam.SifApi.AnalysisModel;
using System;

namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>
/// Represents a simple core material backed by the values parsed from a MORSMEL cache entry.
/// </summary>
public class MorsmelCoreMaterial : ISesamCoreMaterial
{
	private const int CoefficientCount = 21;

	private readonly double[] _stiffnessCoefficients;

	public MorsmelCoreMaterial(double[] data)
	{
		this.Data = data ?? throw new ArgumentNullException(nameof(data));

		// data[0] carries the material Id. An empty array gives Id -1.
		Id = data.Length != 0 ? (int)data[0] : -1;

		// The 21 coefficients (data[1..21]) are copied only when at least 22 values are present.
		// Shorter input leaves T empty rather than partially filled.
		if (data.Length > CoefficientCount)
		{
			this._stiffnessCoefficients = new double[CoefficientCount];
			Array.Copy(data, 1, this._stiffnessCoefficients, 0, CoefficientCount);
		}
		else
		{
			this._stiffnessCoefficients = Array.Empty<double>();
		}
	}
	/// <inheritdoc />
	public int Id { get; }

	/// <inheritdoc />
	public bool ColumnMajorOrder => true;

	/// <inheritdoc />
	public double[] T => this._stiffnessCoefficients;

	/// <inheritdoc />
	public double[] Data { get; }
}
