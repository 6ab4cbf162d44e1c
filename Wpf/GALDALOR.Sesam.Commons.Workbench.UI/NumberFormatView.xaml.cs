/*
 * Code-behind for the number format view; the constructor only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public partial class NumberFormatView : UserControl
  {
    public NumberFormatView()
    {
      this.InitializeComponent();
    }
  }
}
