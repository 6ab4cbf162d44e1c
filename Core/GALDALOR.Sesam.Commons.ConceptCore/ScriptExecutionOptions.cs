/*
 * Script execution options whose equality and hash depend only on the two flags.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public class ScriptExecutionOptions : IEquatable<ScriptExecutionOptions>
	{

		public bool SupportUndo { get; set; }


		public bool CompleteTransactionOnException { get; set; }


		#region Implementation of IEquatable<ScriptExecutionOptions>

		public override bool Equals(object obj)
		{
			// The 'as' cast turns another type into null, so such an object compares unequal.
			return Equals(obj as ScriptExecutionOptions);
		}

		public bool Equals(ScriptExecutionOptions other)
		{
			return other is not null && SupportUndo == other.SupportUndo && CompleteTransactionOnException == other.CompleteTransactionOnException;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Bool hashes are 1 or 0, so the four flag combinations hash to 0, 1, 396 and 397.
				// For example, SupportUndo true alone gives 397.
				return (SupportUndo.GetHashCode() * 397) ^ CompleteTransactionOnException.GetHashCode();
			}
		}

		#endregion
	}
}
