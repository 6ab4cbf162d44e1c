namespace GALDALOR.Sesam.Commons.ConceptCore
{
	/// <summary>
	/// Event raised when focus mode state changes
	/// </summary>
	public class FocusModeChangedEvent
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FocusModeChangedEvent"/> class
		/// </summary>
		/// <param name="isFocusModeActive">True if focus mode is active</param>
		public FocusModeChangedEvent(bool isFocusModeActive)
		{
			// The value is fixed at construction; the event has no setter.
			IsFocusModeActive = isFocusModeActive;
		}

		/// <summary>
		/// Gets whether focus mode is active
		/// </summary>
		public bool IsFocusModeActive { get; }
	}
}
