/*
 * Shows the wait cursor for the lifetime of a using block. The constructor saves the current
 * override cursor before setting the wait cursor, and Dispose restores the saved one.
 */
using System.Windows.Input;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
   public class WaitCursorScope : IDisposable
   {
      private readonly Cursor originalCursor;

      public WaitCursorScope()
      {
         this.originalCursor = Mouse.OverrideCursor;
         Mouse.OverrideCursor = Cursors.Wait;
      }

      public void Dispose()
      {
         // Restoring null clears the override. Nested scopes each restore their predecessor's
         // cursor when disposed in reverse order.
         Mouse.OverrideCursor = this.originalCursor;
      }
   }
}
