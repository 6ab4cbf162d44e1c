/*
 * Bounded stack where pushing an item already present moves it to the top instead of adding a
 * duplicate.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore.Collections {
    public class RecentStack<T> : BoundedStack<T> {

        public RecentStack (int size) : base (size) {

        }

        protected override void PushCore (T value) {
            this.PushUniqueItem (value);
        }
    }
}
