/*
 * A dialog view model for choosing how numbers are shown: either no format, or a custom one built
 * from a decimal-place count and a scientific-notation flag. Initialize parses an existing format
 * string through NumberFormatUtils to preset these values. Each setter re-announces the derived
 * Format and SampleOutputString, which rebuild the string on every read. Decimal places outside 0
 * to 15 make the view model invalid, which blanks the format and disables submitting.
 */
using System.ComponentModel;
using System.Windows;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public class NumberFormatViewModel : DialogViewModel, IDataErrorInfo
  {
    private const int MinDecimalPlaces = 0;
    /// <summary>
    /// The inclusive range allowed for DecimalPlaces, enforced through the IDataErrorInfo indexer
    /// and inserted into its error message.
    /// </summary>
    private const int MaxDecimalPLaces = 15;

    private enum LocalizationKeys
    {
      Title,
      DecimalPlaces,
      UseScientificNotation,
      Preview,
      Format,
      Original,
      Output,
      InvalidDecimalPlaces
    }

    private NumberFormatOption option;
    private int decimalPlaces;
    private bool isScientific;

    public NumberFormatViewModel(ILocalizationService localizationService,
      IPresentationPreferences presentationPreferences, bool includeCancelCommand = true) :
      base(localizationService, presentationPreferences, includeCancelCommand)
    {
      this.Title = this.GetLocalizedString(LocalizationKeys.Title);

      this.DecimalPlacesHeader = this.GetLocalizedString(LocalizationKeys.DecimalPlaces);
      this.UseScientificNotationHeader = this.GetLocalizedString(LocalizationKeys.UseScientificNotation);
      
      this.PreviewHeader = this.GetLocalizedString(LocalizationKeys.Preview);
      this.FormatHeader = this.GetLocalizedString(LocalizationKeys.Format);
      this.OriginalHeader = this.GetLocalizedString(LocalizationKeys.Original);
      this.OutputHeader = this.GetLocalizedString(LocalizationKeys.Output);

      this.Width = 320;
      this.MinHeight = 300;
      this.SizeToContent = SizeToContent.Height;

      this.AddCancelCommand(this.Cancel, this.CanCancel);

      this.EnumDescriptionConverter = new LocalizedEnumDescriptionConverter(localizationService);
    }

    public NumberFormatOption Option
    {
      get => this.option;
      set
      {
        // Option alone decides IsCustomized, so that property is announced together with the two
        // derived strings.
        if (this.SetValue(ref this.option, value))
        {
          this.RaisePropertyChanged("IsCustomized");
          this.RaisePropertyChanged("Format");
          this.RaisePropertyChanged("SampleOutputString");
        }
      }
    }

    public int DecimalPlaces
    {
      get => this.decimalPlaces;
      set
      {
        if (this.SetValue(ref this.decimalPlaces, value))
        {
          this.RaisePropertyChanged("Format");
          this.RaisePropertyChanged("SampleOutputString");
        }
      }
    }

    public bool IsScientific
    {
      get => this.isScientific;
      set
      {
        if (this.SetValue(ref this.isScientific, value))
        {
          this.RaisePropertyChanged("Format");
          this.RaisePropertyChanged("SampleOutputString");
        }
      }
    }

    public string Error
    {
      get { return ((IDataErrorInfo)this)["DecimalPlaces"]; }
    }

    public string Format
    {
      get
      {
        return this.BuildFormatString();
      }
    }

    /// <summary>
    /// About 314.159. With 2 decimal places, "0.##" gives 314.16, and "0.##E+00" gives 3.14E+02
    /// (the separator follows the current culture).
    /// </summary>
    public double SampleInput => Math.PI * 100;

    public string SampleOutputString
    {
      get
      {
        var format = this.BuildFormatString();
        // An empty format means no option or an invalid count. The preview is then blank instead
        // of using the default formatting.
        if (!string.IsNullOrEmpty(format))
        {
          return this.SampleInput.ToString(format);
        }

        return string.Empty;
      }
    }

    public bool IsCustomized => this.option == NumberFormatOption.Customized;

    public LocalizedEnumDescriptionConverter EnumDescriptionConverter { get; private set; }

    public string DecimalPlacesHeader { get; private set; }

    public string UseScientificNotationHeader { get; private set; }

    public string PreviewHeader { get; private set; }

    public string FormatHeader { get; private set; }

    public string OriginalHeader { get; private set; }

    public string OutputHeader { get; private set; }

    string IDataErrorInfo.this[string name]
    {
      get
      {
        if (name == "DecimalPlaces")
        {
          if (this.DecimalPlaces < MinDecimalPlaces || this.decimalPlaces > MaxDecimalPLaces)
          {
            // The two limits are passed as strings into the localized message, e.g. 0 and 15.
            return this.FormatLocalizedString<NumberFormatViewModel>(LocalizationKeys.InvalidDecimalPlaces, MinDecimalPlaces.ToString(), MaxDecimalPLaces.ToString());
          }
        }

        return string.Empty;
      }
    }

    public void Initialize(string originalFormat)
    {
      // For example, "0.###" gives Customized with 3 places and no scientific notation. A null,
      // blank or non-matching string resets to None, 0 and false. Option is set first, and each
      // setter announces its own changes.
      if (NumberFormatUtils.TryParse(originalFormat, out var decimalPlaces, out var isScientific))
      {
        this.Option = NumberFormatOption.Customized;
        this.DecimalPlaces = decimalPlaces;
        this.IsScientific = isScientific;
      }
      else
      {
        this.Option = NumberFormatOption.None;
        this.DecimalPlaces = 0;
        this.IsScientific = false;
      }
    }

    /// <summary>
    /// Depends only on the decimal-place range, so a None option can also be submitted.
    /// </summary>
    protected override bool CanSubmit()
    {
      return string.IsNullOrEmpty(((IDataErrorInfo)this).Error);
    }

    private string BuildFormatString()
    {
      if (this.Option == NumberFormatOption.None)
      {
        return string.Empty;
      }

      if (!string.IsNullOrEmpty(((IDataErrorInfo)this).Error))
      {
        return string.Empty;
      }

      // For example, 3 places with scientific notation gives "0.###E+00". The result always has
      // the shape NumberFormatUtils accepts, so Initialize reads it back as the same values; 0
      // places gives "0.", which parses as 0 and not scientific.
      return "0." + new string('#', this.DecimalPlaces) + (this.IsScientific ? "E+00" : string.Empty);
    }
  }
}
