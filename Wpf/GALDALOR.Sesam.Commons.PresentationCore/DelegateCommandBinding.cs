/*
 * Parameterless counterpart of the generic binding: Executed calls an Action and, when one is
 * given, a Func<bool> decides CanExecute. The command parameter is ignored.
 */
using System.Windows.Input;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
   public class DelegateCommandBinding : CommandBinding
   {
      private readonly Action execute;
      private readonly Func<bool>? canExecute;

      public DelegateCommandBinding(ICommand command, Action execute, Func<bool>? canExecute = null) : base(command)
      {
         this.execute = execute;
         this.canExecute = canExecute;

         Executed += ExecuteDelegate;
         if (canExecute != null) 
         {
            PreviewCanExecute += CanExecuteDelegate;
         }
      }
        
      private void ExecuteDelegate(object sender, ExecutedRoutedEventArgs e)
      {
         this.execute();
      }

      private void CanExecuteDelegate(object sender, CanExecuteRoutedEventArgs e)
      {
         // The null-forgiving call holds because this handler is attached only when canExecute is
         // non-null. Setting Handled ends further routing.
         e.CanExecute = this.canExecute!();
         e.Handled = true;
      }
   }
}
