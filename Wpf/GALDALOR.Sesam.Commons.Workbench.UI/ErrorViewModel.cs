/*
 * Turns the validation errors of one property into a list of message and colour pairs plus a
 * visibility value for an error display. Either validation interface can feed it, through the
 * matching constructor or a later UpdateErrorList call. Errors of severity Error are shown in red,
 * and every other severity is shown in orange.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GALDALOR.Sesam.Commons.ApplicationCore;
using OBBEBEX.Sigma.ModelCore;


namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public class ErrorViewModel : ObservableObject
  {
    private List<ErrorInfo> errorList = new List<ErrorInfo>();

    private Visibility visibility;

    public Visibility Visibility 
    {
      get => visibility;
      set
      {
        visibility = value;
        RaisePropertyChanged(nameof(Visibility));
      }
    }

    public List<ErrorInfo> ErrorList 
    {
      get => errorList;
      set
      {
        errorList = value;
        RaisePropertyChanged(nameof(ErrorList));
      }
    }

    public ErrorViewModel(INotifyDataErrorInfo errorInfo, string propertyName)
    {
      UpdateErrorList(errorInfo, propertyName);
    }

    public ErrorViewModel(IDataErrorInfo errorInfo, string propertyName)
    {
      UpdateErrorList(errorInfo, propertyName);
    }

    public void UpdateErrorList(INotifyDataErrorInfo errorInfo, string propertyName)
    {
      // Every object returned by GetErrors must be an ErrorEntry, because Cast throws
      // InvalidCastException on any other type.
      var errorEntries = errorInfo.GetErrors(propertyName).Cast<ErrorEntry>().ToList();
      if (errorEntries.Count > 0)
      {
        ErrorList = CreateErrorInfo(errorEntries);
        Visibility = Visibility.Visible;
      }
      else
      {
        // When there are no errors, only the visibility changes; ErrorList keeps its previous
        // entries.
        Visibility = Visibility.Collapsed;
      }
    }

    public void UpdateErrorList(IDataErrorInfo errorInfo, string propertyName)
    {
      var error = errorInfo[propertyName];
      if (!string.IsNullOrEmpty(error))
      {
        // IDataErrorInfo gives a single string, so it becomes one entry with Severity.Error and is
        // therefore shown in red.
        ErrorList = CreateErrorInfo(new List<ErrorEntry> { new ErrorEntry(Severity.Error, error) });
        Visibility = Visibility.Visible;
      }
      else
      {
        Visibility = Visibility.Collapsed;
      }
    }

    private List<ErrorInfo> CreateErrorInfo(IEnumerable<ErrorEntry> errorEntries)
    {
      return errorEntries.Select(error => new ErrorInfo(error.ErrorMessage, error.Severity == Severity.Error ? Brushes.Red : Brushes.Orange)).ToList();
    }
  }

  public record ErrorInfo(string Error, Brush ErrorColor);
}
