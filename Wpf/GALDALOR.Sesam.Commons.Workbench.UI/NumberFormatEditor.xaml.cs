/*
 * Shows a number format string held in the Text dependency property, with a preview of a fixed
 * sample number formatted by it whenever the format is valid. EditCommand opens a
 * NumberFormatViewModel dialog seeded with the current Text and writes the chosen format back. The
 * localized column headers are resolved once, in the constructor.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public partial class NumberFormatEditor : UserControl
  {
    private enum LocalizationKeys
    {
      Original,
      Output
    }

    /// <summary>
    /// Defaults to null, which IsValid rejects, so no preview shows until a format is set.
    /// </summary>
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text",
      typeof(string), typeof(NumberFormatEditor), new PropertyMetadata(null));

    private readonly IDialogService dialogService;

    public NumberFormatEditor(IDialogService dialogService, ILocalizationService localizationService)
    {
      InitializeComponent();
      this.dialogService = dialogService;

      this.EditCommand = new DelegateCommand(this.EditFormat);

      this.OriginalHeader = localizationService.GetString(LocalizationKeys.Original, this.GetType());
      this.OutputHeader = localizationService.GetString(LocalizationKeys.Output, this.GetType());
    }

    public string Text
    {
      get => (string)this.GetValue(TextProperty);
      set => this.SetValue(TextProperty, value);
    }

    /// <summary>
    /// ShowTooltip is recomputed from Text on every read, the same way SampleOutputString is.
    /// </summary>
    public bool ShowTooltip => NumberFormatUtils.IsValid(this.Text);

    /// <summary>
    /// π × 100 ≈ 314.159. With "0.##" the preview reads "314.16".
    /// </summary>
    public double SampleInput => Math.PI * 100;

    public string SampleOutputString
    {
      get
      {
        // Only a format that IsValid accepts reaches ToString below. Any other format, including a
        // null Text, gives an empty preview.
        if (!NumberFormatUtils.IsValid(this.Text))
        {
          return string.Empty;
        }

        return this.SampleInput.ToString(this.Text);
      }
    }

    public string OriginalHeader { get; private set; }

    public string OutputHeader { get; private set; }

    public ICommand EditCommand { get; private set; }

    private void EditFormat()
    {
      // ShowDialog returns the view model after the dialog closes, so its DialogResult can be read
      // here.
      var vm = this.dialogService.ShowDialog<NumberFormatViewModel>(v => v.Initialize(this.Text));
      // Only OK copies the result back. An empty Format (option None) clears Text.
      if (vm.DialogResult == DialogResult.OK)
      {
        this.Text = vm.Format;
      }
    }
  }
}
