/*
 * Holds one licence server's fixed name and description together with a mutable priority and three
 * status texts, and reports changes to them through INotifyPropertyChanged. Each setter stores a
 * new value only when it differs and then raises PropertyChanged, which is always delivered on the
 * Avalonia UI thread, so background work can update an entry directly.
 */
using System.ComponentModel;
using System.Reactive;
using Avalonia.Threading;
using ReactiveUI;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

public class ServerEntry : INotifyPropertyChanged
{
    /// <summary>
    /// All three status texts show "…" until a setter first replaces them.
    /// </summary>
    private string _pingStatus = "…";
    private string _connectionTestStatus = "…";
    private string _licenceCheckStatus = "…";
    private int _priority;

    public ServerEntry(string name, string description = "")
    {
        Name = name;
        Description = description;
    }

    public string Name { get; }
    public int Priority
    {
        get => _priority;
        set
        {
            // An equal value returns early, so repeated assignments raise no event; strings
            // compare by value here.
            if (_priority == value)
                return;
            _priority = value;
            RaisePropertyChanged(nameof(Priority));
        }
    }
    public string PingStatus
    {
        get => _pingStatus;
        set
        {
            if (_pingStatus == value)
                return;
            _pingStatus = value;
            RaisePropertyChanged(nameof(PingStatus));
        }
    }
    public string ConnectionTestStatus
    {
        get => _connectionTestStatus;
        set
        {
            if (_connectionTestStatus == value)
                return;
            _connectionTestStatus = value;
            RaisePropertyChanged(nameof(ConnectionTestStatus));
        }
    }
    public string LicenceCheckStatus
    {
        get => _licenceCheckStatus;
        set
        {
            if (_licenceCheckStatus == value)
                return;
            _licenceCheckStatus = value;
            RaisePropertyChanged(nameof(LicenceCheckStatus));
        }
    }
    public string Description { get; }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void RaisePropertyChanged(string propertyName)
    {
        // On the UI thread handlers run at once; from any other thread Post queues them and
        // returns, so handlers run later and the field already holds the new value.
        if (Dispatcher.UIThread.CheckAccess())
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return;
        }

        Dispatcher.UIThread.Post(() =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)));
    }
}
