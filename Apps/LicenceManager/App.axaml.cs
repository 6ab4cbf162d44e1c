/*
 * Starts the desktop app by reading the parsed command-line values and, when no product suite was
 * given, letting the user pick one if several configurations are found. It then builds the main
 * view model, chooses a UI language and shows the main window. Version overrides are applied next,
 * followed by the asynchronous licence manager initialisation and finally the licensed application
 * path. The window's shutdown mode is shared state: the selection step switches it to explicit
 * shutdown and the window step switches it back.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using MELVENIX.One.Licensing.Thales.LicenceManager.Services;
using MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels;
using MELVENIX.One.Licensing.Thales.LicenseManager.Views;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace MELVENIX.One.Licensing.Thales.LicenseManager
{
    public class App : Avalonia.Application
    {
        /// <summary>
        /// Static reference to the main window, assigned only in the desktop branch; under any
        /// other lifetime it stays null.
        /// </summary>
        public static Avalonia.Controls.Window MainWindow;

        public override void Initialize()
        {
            AvaloniaXamlLoader.Load(this);

            // Initialize runs before OnFrameworkInitializationCompleted, so the translation
            // provider is registered before any view model exists or ChangeLanguage is called.
            TranslationManagerProvider.Register();
        }

        /// <summary>
        /// Because this is async void, the base call at the end runs only after every await has
        /// finished, including the selection dialog and licence manager initialisation.
        /// </summary>
        public override async void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                LicenseLogger.LicenseLog.Information("Application started");

                #region Command line arguments

                string applicationBeingLicensed = AppArguments.ApplicationPath;
                string productSuite = AppArguments.Product;
                bool localDirectoriesOnly = AppArguments.LocalDirectoriesOnly;
                bool allowResetAndReturn = AppArguments.AdminMode;
                string userLanguage = AppArguments.Language;
                string errorMessage = AppArguments.ErrorMessage;
                string? version = AppArguments.VersionSLA;
                string versionLabel = AppArguments.VersionLabel;
                bool skipLangBar = AppArguments.SkipLangBar;

                // Must come before the permission update below, which reads ScpConfigPathDirectory
                // and so acts on whichever path is in effect.
                if (AppArguments.DefaultScpPath)
                {
                    ScpConfigFileUtils.UseDefaultScpConfigPath();
                }

                if (!string.IsNullOrEmpty(version))
                {
                    // Normalises the version to upper case, so "v2" becomes "V2"; null or empty is
                    // left untouched.
                    version = version.ToUpper();
                }

                LicenseLogger.LicenseLog.Debug("Command line arguments processed");

                PermissionUtils.SetAccessToAllFileInFolderForAllUsers(ScpConfigFileUtils.ScpConfigPathDirectory);

                LicenseLogger.LicenseLog.Debug("Permissions updated");

                #endregion

                #region Product suite selection

                // The selection dialog is considered only when no product suite came from the
                // command line.
                if (string.IsNullOrEmpty(productSuite))
                {
                    productSuite = await ShowProductSuiteSelectionWindowIfMultipleConfigurationFilesFound(localDirectoriesOnly, allowResetAndReturn, desktop, productSuite);
                }

                #endregion

                #region Window creation

                MainViewModel mainViewModel = new MainViewModel(productSuite, localDirectoriesOnly, allowResetAndReturn);

                if (skipLangBar)
                {
                    // If the language bar is to be skipped, set DisplayLanguageSupport to false
                    mainViewModel.DisplayLanguageSupport = false;
                }

                // An error message already set by the view model takes precedence; the argument is
                // used only when the view model has none.
                if (string.IsNullOrEmpty(mainViewModel.ErrorMessage))
                {
                    mainViewModel.ErrorMessage = errorMessage;
                }

                #endregion

                #region Application settings

                LicenseLogger.LicenseLog.Debug("Configuring application settings");

                // The argument is matched case-insensitively against three codes and passed on as
                // given, so "ES" is accepted while "fr" falls through to the operating system's UI
                // culture. If that culture is neither Spanish nor Chinese, ChangeLanguage is not
                // called.
                if (!string.IsNullOrEmpty(userLanguage) &&
                    new[] { "en-gb", "es", "zh-chs" }.Contains(userLanguage.ToLower()))
                {
                    mainViewModel.ChangeLanguage(userLanguage);
                }
                else
                {
                    if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "es")
                    {
                        mainViewModel.ChangeLanguage("es");
                    }
                    else if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh")
                    {
                        mainViewModel.ChangeLanguage("zh-CHS");
                    }
                }

                #endregion

                #region Window

                if (desktop is not null)
                {
                    desktop.MainWindow = new MainWindow
                    {
                        DataContext = mainViewModel
                    };

                    MainWindow = desktop.MainWindow;
                    MainWindow.Show();
                    // Restores close-on-main-window after the selection step may have switched to
                    // explicit shutdown.
                    desktop.ShutdownMode = ShutdownMode.OnMainWindowClose;
                }

                #endregion

                if (!string.IsNullOrEmpty(version))
                {
                    // The version override is applied after the window is shown and before
                    // initialisation, which therefore sees it.
                    mainViewModel.ProductSuite.Version = version;
                }

                if (!string.IsNullOrEmpty(versionLabel))
                {
                    mainViewModel.ProductSuite.VersionLabel = versionLabel;
                }

                LicenseLogger.LicenseLog.Debug("Initialising license manager");

                // The second argument is the inverse of skipLangBar.
                await mainViewModel.InitialiseLicenceManager(localDirectoriesOnly, !skipLangBar);

                LicenseLogger.LicenseLog.Debug("License manager initialised");

                if (!string.IsNullOrEmpty(applicationBeingLicensed))
                {
                    // The path is set only after initialisation has completed, with
                    // StringUtils.ExpandHomeDirectory applied to the argument.
                    mainViewModel.ProductSuite.ApplicationBeingLicenced = StringUtils.ExpandHomeDirectory(applicationBeingLicensed);
                }

                LicenseLogger.LicenseLog.Debug("Application settings configured");
            }

            base.OnFrameworkInitializationCompleted();
        }

        /// <summary>
        /// Check for configuration files
        /// Show a product suite selection dialog if multiple configuration files are found
        /// </summary>
        private static async Task<string?> ShowProductSuiteSelectionWindowIfMultipleConfigurationFilesFound(bool localDirectoriesOnly, bool allowResetAndReturn, IClassicDesktopStyleApplicationLifetime desktop, string? selectedProductSuite)
        {
            // Builds the list of product suites and shows the selection window only when more than
            // one remains after filtering.
            List<string> products = MainViewModel.GetAvailableProductSuites(localDirectoriesOnly);

            if (!allowResetAndReturn)
            {
                // Outside admin mode the TestApplication suite is hidden, matched
                // case-insensitively.
                products.RemoveAll(p => p.Equals("TestApplication", System.StringComparison.InvariantCultureIgnoreCase));
            }

            // If multiple products are found, show selection window
            if (products.Count > 1)
            {
                LicenseLogger.LicenseLog.Debug($"Multiple product suites found ({products.Count}). Showing selection dialog.");
                // The selection window is the only window at this point, so explicit shutdown
                // keeps the app alive after it closes.
                desktop.ShutdownMode = ShutdownMode.OnExplicitShutdown;

                ProductSuiteSelectionWindow selectionWindow = new ProductSuiteSelectionWindow(products);
                // The TaskCompletionSource turns the Closed event into an awaitable result;
                // TrySetResult ignores any completion after the first.
                var tcs = new TaskCompletionSource<string?>();

                selectionWindow.Closed += (_, _) =>
                {
                    tcs.TrySetResult(selectionWindow.Result);
                };

                selectionWindow.Show();

                string? result = await tcs.Task;
                if (string.IsNullOrEmpty(result))
                {
                    LicenseLogger.LicenseLog.Debug("User cancelled product suite selection. Exiting.");
                    desktop.Shutdown();
                    // On cancel, shutdown is requested and the value passed in is returned
                    // unchanged.
                    return selectedProductSuite;
                }
                selectedProductSuite = result;
                LicenseLogger.LicenseLog.Debug("User selected product suite: " + selectedProductSuite);
            }

            // With zero or one suite no dialog is shown, and the incoming value is returned; from
            // the caller that is its empty product suite.
            return selectedProductSuite;
        }
    }
}
