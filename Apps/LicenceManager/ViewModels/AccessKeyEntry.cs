/*
 * Holds one access key and its key type, which are fixed at construction, plus a description and a
 * licence check status. The description and status can be changed, and each raises PropertyChanged
 * so that a bound view refreshes.
 */
using System.ComponentModel;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

/// <summary>
/// Represents an access key entry in the licensing view.
/// </summary>
public class AccessKeyEntry : INotifyPropertyChanged
{
    /// <summary>
    /// Starts empty and is only filled when the status is assigned after construction.
    /// </summary>
    private string _licenceCheckStatus = "";
    private string _description = "";

    public AccessKeyEntry(string key, string keyType, string description = "")
    {
        Key = key;
        KeyType = keyType;
        // Writes the field directly, so no PropertyChanged fires while the object is being built.
        _description = description;
    }

    public string Key { get; }

    public string KeyType { get; }

    public string Description
    {
        get => _description;
        set
        {
            // An unchanged value returns early, so listeners are only notified on a real change.
            if (_description == value)
            {
                return;
            }

            _description = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Description)));
        }
    }

    public string LicenceCheckStatus
    {
        get => _licenceCheckStatus;
        set
        {
            if (_licenceCheckStatus == value)
            {
                return;
            }

            _licenceCheckStatus = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LicenceCheckStatus)));
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}
