using System.Windows.Input;
using System.Windows.Media;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
   /// <summary>
   /// View model for a toolbar button.
   /// </summary>
   public class ToolBarButtonViewModel : ToolBarItemViewModel
   {
      /// <summary>
      /// Gets or sets the command.
      /// </summary>
      public ICommand? Command { get; set; }

      /// <summary>
      /// Gets or sets the <c>CommandParameter</c>.
      /// </summary>
      public object? CommandParameter { get; set; }

      /// <summary>
      /// Gets or sets the icon.
      /// </summary>
      public ImageSource? Icon { get; set; }

      /// <summary>
      /// Gets or sets the input gesture.
      /// </summary>
      public InputGesture? InputGesture { get; set; }

      /// <summary>
      /// Gets or sets the text.
      /// </summary>
      public string? Text { get; set; }
   }
}
