/*
 * A ribbon toggle button that stores no checked state itself; it reads and writes that state
 * through the two delegates the caller supplies.
 */
using System;


namespace GALDALOR.Sesam.Commons.PresentationCore.Ribbon
{
    public class ToggleButtonViewModel : ButtonBaseViewModel
    {
        public ToggleButtonViewModel(string id, Func<bool> stateReader, Action<bool> stateWriter)
            : base(id)
        {
            this.StateReader = stateReader;
            this.StateWriter = stateWriter;
        }

        public Func<bool> StateReader { get; set; }

        public Action<bool> StateWriter { get; set; }
    }
}
