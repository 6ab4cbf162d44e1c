using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Sestra.API.Net
{
	/// <summary>
	/// Listener for extracting results from Sestra's <see cref="OBBEBEX.Sestra.API.PostProcessing"/> listening mechanism. Listens to load cases and load data.
	/// </summary>
	public class SestraLoadListener
	{
		#region Member variables
		/// <summary>
		/// The readonly fields must be assigned in the constructor; the other two change as loads
		/// arrive.
		/// </summary>
		readonly ISestraElementCompletion instanceCompletion;
		private Int32 numberOfLoadCases;
		private Boolean loadsAreCompleted;
		/// <summary>
		/// Nested lookup from load case to element to the Beuslo entries for that element; one
		/// element can hold several loads.
		/// </summary>
		readonly Dictionary<Int32, Dictionary<Int32, List<Beuslo>>> loadCaseToElementToLoad;
		readonly ILoadCache loadCache;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="SestraLoadListener"/> class.
		/// </summary>
		/// <param name="instanceCompletion"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SestraLoadListener(ISestraElementCompletion instanceCompletion, Boolean useFile = false)
		{
		}
		#endregion

		#region Public Functions
		/// <summary>
		/// Store SIF card
		/// </summary>
		/// <param name="dataTypeName">SIF card name</param>
		/// <param name="dataValues">SIF data values</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Boolean StoreSifCard(string dataTypeName, double[] dataValues)
		{
			// Always returns true, whatever the card name or values.
			return true;
		}

		/// <summary>
		/// Gets the pressure load at the selected element
		/// </summary>
		/// <param name="loadCase">Result id reference - RESREF: a sestra result case</param>
		/// <param name="elementNumber">Element number</param>
		/// <returns>Arrays of doubles with presssures</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Double[]? GetPressureLoadAtElement(int loadCase, int elementNumber)
		{
			// Nullable return, and always null here, so callers must handle a missing pressure
			// load.
			return default(Double[]);
		}
		#endregion
	}
}
