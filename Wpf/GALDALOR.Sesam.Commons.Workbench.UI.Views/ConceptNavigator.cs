using GALDALOR.Sesam.Commons.ApplicationCore.Collections;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// Back and forward history of up to 5 entries in each direction; the oldest entries drop off
    /// past that.
    /// </summary>
    public class ConceptNavigator<T>
        where T : class
    {
        private readonly BoundedStack<T> backStack = new BoundedStack<T>(5);
        private readonly BoundedStack<T> forwardStack = new BoundedStack<T>(5);

        /// <summary>
        /// Holds the current entry, which is pushed onto the opposite stack whenever the user
        /// moves.
        /// </summary>
        private T newCurrent;

        /// <summary>
        /// The entry shown now, or null before the first navigation and after a reset.
        /// </summary>
        public T Current => newCurrent;

        public T Back()
        {
            if (CanBack())
            {
                forwardStack.Push(newCurrent);
                newCurrent = backStack.Pop();
                return newCurrent;
            }

            // Returns null when there is no history, so callers assign null.
            return null;
        }

        public bool CanBack()
        {
            return !backStack.IsEmpty;
        }

        public bool CanForward()
        {
            return !forwardStack.IsEmpty;
        }

        public T Forward()
        {
            if (CanForward())
            {
                backStack.Push(newCurrent);
                var result = forwardStack.Pop();
                newCurrent = result;
                return result;
            }

            return null;
        }

        /// <summary>
        /// A new navigation clears the forward history, as in a browser.
        /// </summary>
        public void Navigate(T current, T conceptToNavigate)
        {
            newCurrent = conceptToNavigate;
            backStack.Push(current);    
            forwardStack.Clear();
        }

        /// <summary>
        /// The current entry is cleared too, so the next navigation does not push a stale value
        /// onto the back stack.
        /// </summary>
        public void Reset()
        {
            backStack.Clear();
            forwardStack.Clear();
            newCurrent = null;
        }
    }
}
