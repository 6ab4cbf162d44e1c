using System.Windows.Input;
using OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    /// <summary>
    /// Defines bindings for command.
    /// </summary>
    public static class CommandHelper
    {
        /// <summary>
        /// Adds commands for controls to a collection of command bindings, if suitable for a menu item.
        /// MenuItemViewModel is suitable for a menu item if it 
        /// <list type="bullet">
        /// <item>has non-null header text,</item>
        /// <item>has non-null command, and</item>
        /// <item>has non-null input gesture from an ancestor.</item>
        /// </list>
        /// </summary>
        /// <param name="commands">Command bindings to be amended.</param>
        /// <param name="item">Command, input gesture and possibly menu items with commands.</param>
        public static void AddCommandBindings(CommandBindingCollection commands, MenuItemViewModel item)
        {
            var text = item.Header;
            var command = item.Command;

            // Items without header, command or gesture get no binding, but their children are
            // still visited.
            if (!string.IsNullOrWhiteSpace(text) && command != null && item.InputGesture != null)
            {
                // A new routed command is made only to carry the gesture; executing it forwards to
                // the item's own command and its parameter.
                var uiCommand = new RoutedUICommand(text, text, item.GetType());
                uiCommand.InputGestures.Add(item.InputGesture);
                var commandBinding = new CommandBinding(uiCommand,
                                                        (sender, e) => command.Execute(e.Parameter),
                                                        (sender, e) => e.CanExecute = command.CanExecute(e.Parameter));
                commands.Add(commandBinding);
            }

            foreach (var child in item.Items)
            {
                AddCommandBindings(commands, child);
            }
        }

        public static void AddCommandBindings(CommandBindingCollection commands, ToolBarViewModel toolbar)
        {
            if (toolbar != null)
            {
                foreach (var item in toolbar.Items)
                {
                    AddCommandBindings(commands, item);
                }
            }
        }

        private static void AddCommandBindings(CommandBindingCollection commands, ToolBarItemViewModel item)
        {
            ICommand command = null;
            InputGesture inputGesture = null;

            var toggle = item as ToolBarToggleButtonViewModel;
            var radio = item as ToolBarRadioButtonViewModel;

            var button = item as ToolBarButtonViewModel;
            if (button != null)
            {
                command = button.Command;
                inputGesture = button.InputGesture;
            }
            // These are independent checks, so for a type matching several casts the later one
            // wins: radio over toggle over button.
            if (toggle != null)
            {
                command = toggle.Command;
                inputGesture = toggle.InputGesture;
            }

            if (radio != null)
            {
                command = radio.Command;
                inputGesture = radio.InputGesture;
            }


            // Toolbar items with a command but no gesture get no keyboard binding.
            if (command != null && inputGesture != null)
            {
                var uiCommand = new RoutedUICommand();
                uiCommand.InputGestures.Add(inputGesture);
                var commandBinding = new CommandBinding(uiCommand,
                                                        (sender, e) => command.Execute(e.Parameter),
                                                        (sender, e) => e.CanExecute = command.CanExecute(e.Parameter));
                commands.Add(commandBinding);
            }
        }
    }
}
