/*
 * Extension methods that add and remove key or mouse bindings on an Actipro ribbon behavior,
 * pairing a gesture with a command and an optional parameter.
 */
using System.Windows.Input;
using ActiproSoftware.Windows.Extensions;

namespace GALDALOR.Sesam.Commons.PresentationCore.Actipro;

#pragma warning disable CS0618 // Type or member is obsolete
public static class BehaviorHelper
    {
        public static void AddInputBinding(this RibbonBehavior ribbonBehavior, InputGesture inputGesture, ICommand command, object commandParameter = null)
        {
            // A null gesture is ignored, so callers can pass an unset shortcut without checking it
            // first.
            if (inputGesture == null)
            {
                return;
            }
            ribbonBehavior.InputBindings.Items.Add(new InputBinding(command, inputGesture) { CommandParameter = commandParameter });
        }

        public static void RemoveInputBinding(this RibbonBehavior ribbonBehavior, InputGesture inputGesture)
        {
            if (inputGesture == null)
            {
                return;
            }
            // Removes every binding whose gesture matches by ==. For WPF gesture classes this is
            // reference identity, so pass the same gesture instance that was added.
            ribbonBehavior.InputBindings.Items.RemoveAll(x => x.Gesture == inputGesture);
        }
    }
