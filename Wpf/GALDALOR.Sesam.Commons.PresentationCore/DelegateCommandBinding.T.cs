/*
 * Command binding that routes a WPF command's Executed event to a delegate and, optionally, its
 * CanExecute query to a predicate. Both receive the command parameter cast to T.
 */
using System.Diagnostics;
using System.Windows.Input;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
   /// <summary>
   /// Defines a command binding for generic delegate execute methods.
   /// </summary>
   /// <typeparam name="T"></typeparam>
   public class DelegateCommandBinding<T> : CommandBinding where T:class
   {
      private readonly Action<T?> execute;
      private readonly Func<T?, bool>? canExecute;

      public DelegateCommandBinding(ICommand command, Action<T?> execute, Func<T?, bool>? canExecute = null) : base(command)
      {
         this.execute = execute;
         this.canExecute = canExecute;

         Executed += ExecuteDelegate;

         // The preview handler is attached only when a predicate is given, so without one the base
         // binding's default CanExecute handling applies.
         if (canExecute != null) 
         {
            PreviewCanExecute += CanExecuteDelegate;
         }
      }

      private void ExecuteDelegate(object sender, ExecutedRoutedEventArgs e)
      {
         Debug.Assert(e.Parameter is null or T);

         // The cast with as gives null for a parameter of another type. In release builds the
         // assert is removed, so T string with a parameter of 5 calls execute(null).
         this.execute(e.Parameter as T);
      }

      private void CanExecuteDelegate(object sender, CanExecuteRoutedEventArgs e)
      {
         Debug.Assert(e.Parameter is null or T);

         e.CanExecute = this.canExecute!(e.Parameter as T);
         // Marking the query handled stops it from routing on to other CanExecute handlers.
         e.Handled = true;
      }
   }
}
