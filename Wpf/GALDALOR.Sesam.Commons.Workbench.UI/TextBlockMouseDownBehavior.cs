/*
 * Runs the command attached to a TextBlock through TextBlockCommands.ClickCommand when the text is
 * left-clicked, subscribing to MouseDown on attach and unsubscribing on detach.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Xaml.Behaviors;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Helper behavior for handling mouse down events in a label/textblock.
    /// <see cref="TextBlockCommands.ClickCommand"/>
    /// </summary>
    public class TextBlockMouseDownBehavior : Behavior<TextBlock>
    {
        #region implemented abstracts

        protected override void OnAttached()
        {
            AssociatedObject.MouseDown += AssociatedObjectMouseDown;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseDown -= AssociatedObjectMouseDown;

            base.OnDetaching();
        }

        private void AssociatedObjectMouseDown(object sender, MouseButtonEventArgs args)
        {
            // Right, middle and other buttons pass through without running the command.
            if (args.ChangedButton != MouseButton.Left)
            {
                return;
            }

            var theTextBlock = sender as TextBlock;
            if (theTextBlock == null)
            {
                return;
            }

            var command = default(ICommand);

            try
            {
                // The command gets a null parameter, and Handled is set only after it has run, so
                // a missing or disabled command lets the click keep routing; exceptions from the
                // lookup or the execution are caught and dropped.
                command = TextBlockCommands.GetClickCommand(theTextBlock);
                if (command != null && command.CanExecute(null))
                {
                    command.Execute(null);
                    args.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
