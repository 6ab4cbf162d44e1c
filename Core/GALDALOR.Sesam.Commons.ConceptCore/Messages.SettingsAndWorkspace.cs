using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	/// <summary>
	/// Message sent when auto add row has toggled
	/// </summary>
	public record AutoAddRowChangedMessage(bool IsEnabled);


	/// <summary>
	/// Message sent when the number format changes.
	/// </summary>
	public class NumberFormatChangedMessage
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="NumberFormatChangedMessage"/> class.
		/// </summary>
		/// <param name="showScientificNotationGreaterThanOrEqualTo">The show scientific notation greater than or equal to.</param>
		/// <param name="showScientificNotationLessThan">The show scientific notation less than.</param>
		/// <param name="numberOfDigits">The number of digits.</param>
		public NumberFormatChangedMessage(double? showScientificNotationGreaterThanOrEqualTo, double? showScientificNotationLessThan, int? numberOfDigits)
		{
			// A null value passed to any of the three properties means that setting was not given.
			ShowScientificNotationGreaterThanOrEqualTo = showScientificNotationGreaterThanOrEqualTo;
			ShowScientificNotationLessThan = showScientificNotationLessThan;
			NumberOfDigits = numberOfDigits;
		}

		public double? ShowScientificNotationGreaterThanOrEqualTo
		{
			get;
			private set;
		}


		public double? ShowScientificNotationLessThan
		{
			get;
			private set;
		}


		public int? NumberOfDigits
		{
			get;
			private set;
		}

	}


	/// <summary>
	/// Message sent when a workspace are opened and closed
	/// </summary>
	public record WorkspaceChangedMessage(WorkspaceChangeAction Action, IWorkspace Workspace);

	/// <summary>
	/// Message indicating that the workspace has been loaded from file, but import services have not yet been run. This message
	/// is not sent in cases when a workspace was newly created.
	/// </summary>
	public record WorkspaceLoadedMessage;
}
