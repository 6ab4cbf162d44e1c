/*
 * Fixed-size wizard page that hosts a licences view, where pressing Enter in the activation entry
 * box runs the bound view model's add-entry command.
 */
using System.Windows.Input;
using Avalonia.Input;
using MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Pages;

public partial class ParallelActivationPage : WizardPageBase
{
    public ParallelActivationPage()
    {
        InitializeComponent();
        // Set after InitializeComponent, which loads the named LicencesHost control.
        LicencesHost.Content = BuildLicensesView();
    }

    protected override void SetWindowSize()
    {
        SetWindowToFixedSize();
    }

    private void ActivationEntryTextBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter && DataContext is ProductSuiteViewModel viewModel)
        {
            ICommand? command = viewModel.AddActivationEntryCommand;

            // Enter is marked handled only when the command runs, so a null or disabled command
            // lets the key event continue to other handlers.
            if (command?.CanExecute(null) == true)
            {
                command.Execute(null);
                e.Handled = true;
            }
        }
    }
}
