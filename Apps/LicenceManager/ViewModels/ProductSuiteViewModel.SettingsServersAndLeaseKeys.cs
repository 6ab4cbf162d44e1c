/*
 * Handles language switching, the settings save and cancel flow, navigation to the activation page
 * with its information-bar messages, network server list editing, and lease key revocation with
 * grouping of licences per lease key. The shared state is ConfiguredNetworkServers: every add,
 * move or removal is followed by RefreshServerPriorities and then
 * SyncNetworkServersToConfiguration, and is often followed by a background recheck. These rechecks
 * are started as discarded tasks that show a busy overlay, catch and log their own failures, and
 * hide the overlay in a finally block. Lease keys work from _entitlementIds. RefreshLeaseKeyGroups
 * disposes the previous licence wrappers before it rebuilds LeaseKeyGroups from that list.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Styling;
using MELVENIX.One.Licensing.Thales;
using MELVENIX.One.Licensing.Thales.Enums;
using MELVENIX.One.Licensing.Thales.LicenseManager;
using MELVENIX.One.Licensing.Thales.LicenseManager.Components;
using MELVENIX.One.Licensing.Thales.LicenseManager.Pages;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels
{
	public partial class ProductSuiteViewModel : ViewModelBase
	{
		// -----------------------------------------------------------------
		// 1. Localization
		// -----------------------------------------------------------------

		public bool IsEnglish { get; set; } = false;
		public bool IsSpanish { get; set; } = false;
		public bool IsChinese { get; set; } = false;
		public void ChangeLanguage(string language)
		{
			// The global translation manager is switched first, and then every property is raised
			// so that bindings re-read their text in the new language.
			MELVENIX.One.Licensing.Thales.LicenseManager.Services.TranslationManager.ChangeLanguage(language);
			this.RaisePropertyChangedForAllProperties();
		}

		// -----------------------------------------------------------------
		// 3. Settings Transition
		// -----------------------------------------------------------------
		public async Task CancelSettingsUpdate()
		{
			// Nothing is written to the licensing service or the configuration on this path; the
			// only action is navigating back.
			await this.NavigateToPreviousPage();
		}
		public async Task SaveSettings()
		{
			// Save any changed settings; we always save if we come in here because to date its difficult to determine an individual change.
			//The settings page save the settings to viewModel, we must save them to persistent storage
			var config = this.LicenseService.LicenseConfiguration;

			// The log rotation limits are fixed here at 10 files, 10 days and 5 MB whatever the
			// settings say. Enum.Parse throws if the LogLevel text matches no LogLevel member.
			// sortProductListByName is kept from the current configuration rather than read from
			// Settings, and becomes false when there is no configuration.
			this.LicenseService.ConfigureLicenseLogging(this.Settings.LoggingEnabled,
														this.Settings.LogFilePath,
														Enum.Parse<MELVENIX.One.Licensing.Thales.Enums.LogLevel>(this.Settings.LogLevel.Value!),
														this.Settings.ConsoleLoggingEnabled,
														this.Settings.ThalesLoggingEnabled,
														maxLogFileCount: 10,
														logRetentionDays: 10,
														maxFileSizeMb: 5,
														disablePingCheck: this.Settings.DisablePingCheck,
														checkAllFeaturesForProductAvailability: this.Settings.CheckAllFeaturesForProductAvailability,
														maxRetryDelayMs: this.Settings.MaxRetryDelayMs,
														sortProductListByName: config?.SortProductListByName ?? false);
			// Persisting is skipped when the service has no configuration; the logging call above
			// has still been made.
			config?.SaveConfiguration("");
			// Raised after the save so that bindings re-read ShowModePriority once the new
			// settings are in place.
			this.OnPropertyChanged(nameof(this.ShowModePriority));

			await this.NavigateToPreviousPage();
		}
		internal async Task DisplaySettings()
		{
			// A new SettingsViewModel is built on every visit, so edits left in the instance from
			// an earlier cancelled visit are dropped with it.
			this.Settings = new SettingsViewModel(this);
			await this.NavigateToPage<SettingsPage>();
		}

		// -----------------------------------------------------------------
		//  4. Navigation
		// -----------------------------------------------------------------
		private async Task NavigateToInitialActivationPage()
		{
			this.ActivatingLicense = false;

			// Tab 0 is chosen when access-key activation is allowed, and tab 1 otherwise.
			this.SelectedTabIndex = this.AllowActivationUsingAccessKey ? 0 : 1;

			// Build an information bar message for users with no activation set up
			var informationBarMessage = TranslationManager.Translate("NoActiveLicenseDetected") + Environment.NewLine + TranslationManager.Translate("ForInformationOnObtaining");

			// If the information bar has an error display it
			if (this.MainViewModel.InformationBarState == InformationBarStates.Error)
			{
				// An existing error is kept at the top, followed by a blank line and then the
				// no-licence text, and the bar stays in the Error state.
				informationBarMessage = this.MainViewModel.InformationBarText + Environment.NewLine + Environment.NewLine + informationBarMessage;
				this.MainViewModel.SetInformationBar(informationBarMessage, InformationBarStates.Error, true, true);
			}
			else
			{
				// Display the information bar message
				this.MainViewModel.SetInformationBar(informationBarMessage, InformationBarStates.Information, true);
			}

			await this.NavigateToPage<ParallelActivationPage>();
		}

		private async Task NavigateToAccessKeyActivationPage()
		{
			this.SelectedTabIndex = AccessKeyTabIndex;

			// Build the information bar text and display it
			string informationBarMessage = TranslationManager.Translate("ActivationWithAccessKeyInformationMessage");
			// The access-key hint replaces whatever the information bar showed before.
			this.MainViewModel.SetInformationBar(informationBarMessage, InformationBarStates.Information, true);

			await this.NavigateToPage<ParallelActivationPage>();
		}

		private async Task NavigateToNetworkServerActivationPage()
		{
			this.SelectedTabIndex = NetworkServerTabIndex;

			// Build the info bar text
			string informationBarMessage = TranslationManager.Translate("ActivateUsingNetworkServer");
			// This call passes only the message and the state, unlike the two other navigation
			// helpers.
			this.MainViewModel.SetInformationBar(informationBarMessage, InformationBarStates.Information);
			await this.NavigateToPage<ParallelActivationPage>();
		}

		private async Task AddActivationEntry()
		{
			// One text box takes either an access key or a server address. Blank or
			// whitespace-only input is ignored.
			var value = ActivationEntryText?.Trim();
			if (string.IsNullOrEmpty(value))
			{
				return;
			}

			// Any text whose licence mode resolves to Unknown is treated as a network server
			// address, if network activation is allowed.
			if (GetLicenceModeFromKey(value) == MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Unknown)
			{
				if (!AllowActivationUsingNetworkServer)
				{
					this.MainViewModel.SetInformationBar(TranslationService.Translate("InvalidAccessKey"), InformationBarStates.Error, true, true);
					return;
				}

				// The text is moved into NetworkServerAddress before AddNetworkServer reads it.
				// ActivationEntryDescription is cleared only after that call, so the description
				// is still there while the server is being added.
				ActivationEntryText = string.Empty;
				NetworkServerAddress = value;
				AddNetworkServer();
				ActivationEntryDescription = string.Empty;
				return;
			}

			if (!AllowActivationUsingAccessKey)
			{
				this.MainViewModel.SetInformationBar(TranslationService.Translate("InvalidAccessKey"), InformationBarStates.Error, true, true);
				return;
			}

			ActivationEntryText = string.Empty;

			// The trimmed key is copied into LicenceKey before AddAccessKey is awaited, and the
			// description is cleared only once that call finishes.
			LicenceKey = value;
			await AddAccessKey();
			ActivationEntryDescription = string.Empty;
		}

		private void LaunchLicenseSupportWebsite()
		{
			// The support page address is read from the license configuration; a missing service
			// or configuration passes null on to OpenWebPage.
			Connections.OpenWebPage(this.LicenseService?.LicenseConfiguration?.MyMELVENIXSoftwareLicenseSupport);
		}

		private Process? LaunchEmail(string to, string subject, string body)
		{
			// The Body parameter is appended only when the body is non-empty.
			var mailtoUri = "mailto:" + to + "?Subject=" + subject;
			if (!string.IsNullOrEmpty(body))
			{
				mailtoUri += "&Body=" + body;
			}
			// Shell execution hands the mailto URI to whatever handler the operating system has
			// registered. Process.Start can return null when no new process is started.
			return Process.Start(new ProcessStartInfo(mailtoUri) { UseShellExecute = true });
		}

		/// <summary>
		/// This is true only for an exact SettingsPage type, not for a subclass, and false when
		/// there is no previous page.
		/// </summary>
		private bool PreviousPageWasSettings => this.PreviousWizardPage?.GetType() == typeof(SettingsPage);
		private WizardPageBase? PreviousWizardPage { get; set; }

		public bool UpdatingConfiguration
		{
			get => this.updatingConfiguration;
			set
			{
				this.updatingConfiguration = value;
				this.OnPropertyChanged(nameof(this.UpdatingConfiguration));
				// AppIsAvailableAndLicenced is raised as well, so bindings re-read it whenever
				// this flag changes.
				this.OnPropertyChanged(nameof(this.AppIsAvailableAndLicenced));
			}
		}


		/// <summary>
		/// This is replaced on each DisplaySettings call and is read by SaveSettings.
		/// </summary>
		public SettingsViewModel Settings { get; private set; }

		// -----------------------------------------------------------------
		//  6. Core Features
		// -----------------------------------------------------------------

		private async Task ActivateNetworkServer()
		{
			// The mode is stored as Network before any check runs. It is set back to Unset if the
			// server is unreachable or if an exception occurs; the finally block always restores
			// the cursor.
			try
			{
				// Show waiting cursor
				CursorService.SetWaitCursor();

				// Save Network server
				this.StoreLicenseMode(MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Network);
				this.MainViewModel.ErrorMessage = "";

				// Use all configured servers when present; otherwise fall back to the single bound field.
				var serverNames = ConfiguredNetworkServers.Count > 0
					? ConfiguredNetworkServers.Select(s => s.Name).ToList()
					: [NetworkServerAddress?.Trim() ?? ""];
				// Blank names are dropped. With no configured servers and a whitespace-only
				// address the list becomes empty, and the method returns at the next check.
				serverNames = [.. serverNames.Where(s => !string.IsNullOrEmpty(s))];

				if (serverNames.Count == 0)
				{
					return;
				}

				var config = this.LicenseService.LicenseConfiguration;
				if (config != null)
				{
					// The configuration's server list is replaced and saved, and then the
					// service's mode list is copied from the configuration so both hold the same
					// modes.
					config.NetworkServers = serverNames;
					config.EnsureNetworkModeIfServersExist();
					config.SaveConfiguration("");
					this.LicenseService.LicenseModes = config.LicenceModes.ToList();
				}

				// The grid is rebuilt from the filtered names, with each description read back
				// from the configuration.
				ConfiguredNetworkServers.Clear();
				foreach (var name in serverNames)
				{
					ConfiguredNetworkServers.Add(new ServerEntry(name, this.LicenseService.LicenseConfiguration!.GetKeyDescription(name)));
				}

				RefreshServerPriorities();
				this.OnPropertyChanged(nameof(this.HasConfiguredServers));

				// Only the first server is configured and tested; see TestServerConnection.
				var (primaryServer, result, featureInfo) = await this.TestServerConnection(serverNames);

				// Every grid entry is rechecked whatever the test result was.
				await this.RunAllChecksForAllEntries();

				if (result != LicenseCheckResult.Available)
				{
					// Any result other than Available is logged, but only NetworkServerUnreachable
					// stops the flow. Other failures still go on to the activation page.
					var logMsg = $"'{featureInfo.ErrorStatusCode}', '{featureInfo.ErrorStatusMessage}', '{ThalesErrorCodeTranslator.GetErrorMessage(featureInfo.ThalesErrorCode)}'";
					LicenseLogger.LicenseLog.Error(logMsg);
				}

				if (result == LicenseCheckResult.NetworkServerUnreachable)
				{
					// Could not connect with Network server
					this.MainViewModel.ErrorMessage = TranslationManager.Translate("NetworkServerUnreachable");
					this.StoreLicenseMode(MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Unset);
					return;
				}

				// The tested server is written back into the bound field.
				NetworkServerAddress = primaryServer;
				this.ActivatingLicense = true;

				await this.NavigateToNetworkServerActivationPage();
			}
			catch (Exception ex)
			{
				// The exception text is shown as an error and the mode is reset to Unset, the same
				// as for an unreachable server.
				this.MainViewModel.SetInformationBar(ex.Message, InformationBarStates.Error, true, true);
				this.StoreLicenseMode(MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Unset);
				this.ActivatingLicense = false;
			}
			finally
			{
				// Show normal cursor
				CursorService.SetNormalCursor();
			}
		}

		private async Task<(string primaryServer, LicenseCheckResult result, FeatureInfo featureInfo)> TestServerConnection(List<string> serverNames)
		{
			// First() throws on an empty list; ActivateNetworkServer returns before calling this
			// when no names remain.
			var primaryServer = serverNames.First();

			this.MainViewModel.SetInformationBar(TranslationManager.Translate("ConfiguringNetworkServerPleaseWait"), InformationBarStates.Information, true);
			// The short delay yields to the UI thread so the information bar can paint before the
			// background work starts.
			await Task.Delay(10);
			// Run configuration on a background thread so the UI thread is never blocked.
			var networkConfigPort = this.LicenseService?.LicenseConfiguration?.NetworkServerPort ?? 5093;
			await Task.Run(() => this.LicenseService!.ConfigureNetworkServer(primaryServer, networkConfigPort));

			// Configure a network server with a product and see if we can retrieve a licence (run off UI thread so the info bar paints)
			this.MainViewModel.SetInformationBar(TranslationManager.Translate("TestingNetworkServerPleaseWait"), InformationBarStates.Information, true);
			await Task.Delay(10);

			// The availability check for the "Test" product runs off the UI thread. Its result and
			// feature info are returned to the caller unchanged.
			var (result, featureInfo) = await Task.Run(() => this.LicenseService!.CheckForLicenseAvailability("Test", ""));

			return (primaryServer, result, featureInfo);
		}

		private void AddNetworkServer()
		{
			var server = this.NetworkServerAddress?.Trim();
			if (string.IsNullOrEmpty(server))
			{
				return;
			}
			// The field is cleared even when the name turns out to be a duplicate.
			NetworkServerAddress = string.Empty;

			// Duplicates are found by exact, case-sensitive comparison of the trimmed name.
			if (ConfiguredNetworkServers.Any(s => s.Name == server))
			{
				return; // Already listed
			}

			// A description is stored only when it is non-empty. The entry then reads its
			// description back from the configuration, so a description stored earlier for the
			// same name is reused.
			var desc = ActivationEntryDescription?.Trim() ?? "";
			if (!string.IsNullOrEmpty(desc))
			{
				this.LicenseService!.LicenseConfiguration!.StoreKeyDescription(server, desc);
			}
			ActivationEntryDescription = string.Empty;
			var entry = new ServerEntry(server, this.LicenseService!.LicenseConfiguration!.GetKeyDescription(server));
			ConfiguredNetworkServers.Add(entry);
			// The priorities are refreshed before the list is synced to the configuration, the
			// same order every list change here uses.
			RefreshServerPriorities();
			SyncNetworkServersToConfiguration();

			this.OnPropertyChanged(nameof(this.HasConfiguredServers));
			this.ResetInformationBarAfterLastActivationEntryRemoved();

			// The first mode in the service's list becomes the current LicenceMode.
			this.LicenceMode = this.LicenseService.LicenseModes[0];
			RefreshActiveLicenseModes();

			// This task is discarded; its own try/catch logs failures at debug level and its
			// finally hides the overlay.
			_ = this.RunAllChecksAndRefreshAvailabilityAsync(entry);
		}

		private async Task RunAllChecksAndRefreshAvailabilityAsync(ServerEntry entry)
		{
			this.MainViewModel.ShowBusyOverlay(TranslationManager.Translate("OverlayCheckingServer", entry.Name));
			try
			{
				await this.RunAllChecksForEntry(entry);
				await this.RunDisplayPageLicenceChecks();
			}
			catch (Exception ex)
			{
				LicenseLogger.LicenseLog.Debug(ex, "Failed to refresh availability after adding network server '{server}'", entry.Name);
			}
			finally
			{
				this.MainViewModel.HideBusyOverlay();
			}
		}


		private void MoveServerUp()
		{
			// This moves the row at the toolbar's current selection.
			this.MoveServerAt(this.SelectedServerIndex, delta: -1);
		}

		private void MoveServerDown()
		{
			this.MoveServerAt(this.SelectedServerIndex, delta: 1);
		}

		/// <summary>Move the given row up one position. Used by the network entry grid up-arrow command parameter.</summary>
		private void MoveServerUpForEntry(ServerEntry entry) => this.MoveServerAt(this.IndexOfServer(entry), delta: -1);

		/// <summary>Move the given row down one position. Used by the network entry grid down-arrow command parameter.</summary>
		private void MoveServerDownForEntry(ServerEntry entry) => this.MoveServerAt(this.IndexOfServer(entry), delta: 1);

		private async Task RefreshServerForEntryAsync(ServerEntry entry)
		{
			// A null entry, or a row already removed from the grid, is ignored.
			if (entry == null || !this.ConfiguredNetworkServers.Contains(entry))
			{
				return;
			}
			this.MainViewModel.ShowBusyOverlay(TranslationManager.Translate("OverlayCheckingServer", entry.Name));
			try
			{
				await this.RunAllChecksForEntry(entry);
			}
			catch (Exception ex)
			{
				LicenseLogger.LicenseLog.Error(ex, "Failed to refresh network server '{server}'", entry.Name);
				// On failure all three status columns show the translated failed text.
				entry.PingStatus = TranslationManager.Translate("StatusFailed");
				entry.ConnectionTestStatus = TranslationManager.Translate("StatusFailed");
				entry.LicenceCheckStatus = TranslationManager.Translate("StatusFailed");
			}
			finally
			{
				this.MainViewModel.HideBusyOverlay();
			}
		}

		// -----------------------------------------------------------------
		// 7. Core Service Methods
		// -----------------------------------------------------------------

		private async Task RunAllChecksAndRefreshAvailabilityAfterMoveAsync()
		{
			// Unlike the other refresh helpers this one shows no overlay, and it logs failures
			// only at debug level.
			try
			{
				await this.RunAllChecksForAllEntries();
				await this.RunDisplayPageLicenceChecks();
			}
			catch (Exception ex)
			{
				LicenseLogger.LicenseLog.Debug(ex, "Failed to refresh availability after network server change");
			}
		}

		/// <summary>
		/// Returns -1 for a null or unknown entry, which MoveServerAt then rejects.
		/// </summary>
		private int IndexOfServer(ServerEntry? entry) => entry == null ? -1 : this.ConfiguredNetworkServers.IndexOf(entry);

		/// <summary>Move the item at <paramref name="index"/> by <paramref name="delta"/> (−1 = up, +1 = down).
		/// Keeps <see cref="SelectedServerIndex"/> in sync so the toolbar buffer command stays correct.</summary>
		private void MoveServerAt(int index, int delta)
		{
			// With 3 servers, index 2 and delta +1 give newIndex 3, which is not below 3, so
			// nothing happens. Index 1 and delta -1 give 0, so the item moves to the top and the
			// selection follows it.
			int newIndex = index + delta;
			if (index < 0 || newIndex < 0 || newIndex >= this.ConfiguredNetworkServers.Count)
			{
				return;
			}
			var item = this.ConfiguredNetworkServers[index];
			this.ConfiguredNetworkServers.RemoveAt(index);
			this.ConfiguredNetworkServers.Insert(newIndex, item);
			this.SelectedServerIndex = newIndex;
			// A move changes only the priorities and the configuration; it starts no recheck.
			this.RefreshServerPriorities();
			this.SyncNetworkServersToConfiguration();
		}

		private void RemoveServer()
		{
			// CanRemoveServer decides whether the selection is usable for removal.
			if (!this.CanRemoveServer)
			{
				return;
			}
			var index = this.SelectedServerIndex;
			this.ConfiguredNetworkServers.RemoveAt(index);
			if (this.ConfiguredNetworkServers.Count > 0)
			{
				// The selection is kept in range. Removing index 2 out of 3 leaves 2 rows, so the
				// selection becomes Min(2, 1) = 1.
				this.SelectedServerIndex = Math.Min(index, this.ConfiguredNetworkServers.Count - 1);
			}
			else
			{
				this.SelectedServerIndex = -1;
			}

			RefreshServerPriorities();
			this.SyncNetworkServersToConfiguration();
			this.OnPropertyChanged(nameof(this.HasConfiguredServers));
			// The mode falls back to Unset when the service has no modes left.
			this.LicenceMode = this.LicenseService.LicenseModes.Count > 0 ? this.LicenseService.LicenseModes[0] : MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Unset;
			RefreshActiveLicenseModes();

			// This task is discarded; the helper catches and logs its own failures.
			_ = this.ReconfigureAndRefreshServerListAfterRemovalAsync("Failed to refresh availability after removing network server");
		}

		private void RemoveServerForEntry(ServerEntry entry)
		{
			if (entry == null)
			{
				return;
			}
			// Unlike RemoveServer, this path also resets the information bar when the list becomes
			// empty.
			var index = this.ConfiguredNetworkServers.IndexOf(entry);
			if (index < 0)
			{
				return;
			}
			this.ConfiguredNetworkServers.RemoveAt(index);
			if (this.ConfiguredNetworkServers.Count > 0)
			{
				this.SelectedServerIndex = Math.Min(index, this.ConfiguredNetworkServers.Count - 1);
			}
			else
			{
				this.SelectedServerIndex = -1;
			}
			RefreshServerPriorities();
			this.SyncNetworkServersToConfiguration();
			this.OnPropertyChanged(nameof(this.HasConfiguredServers));
			this.ResetInformationBarAfterLastActivationEntryRemoved();
			this.LicenceMode = this.LicenseService.LicenseModes.Count > 0 ? this.LicenseService.LicenseModes[0] : MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Unset;
			RefreshActiveLicenseModes();

			_ = this.ReconfigureAndRefreshServerListAfterRemovalAsync("Failed to refresh availability after removing network server");
		}

		private void ResetInformationBarAfterLastActivationEntryRemoved()
		{
			// This acts only once no servers remain, and then restores the access-key hint.
			if (this.ConfiguredNetworkServers.Count > 0)
			{
				return;
			}
			this.MainViewModel.SetInformationBar(
				TranslationManager.Translate("ActivationWithAccessKeyInformationMessage"),
				InformationBarStates.Information);
		}

		private async Task RefreshAvailabilityAfterRemovalAsync(string errorMessage)
		{
			try
			{
				// Mode results are cleared before the checks run again, so results from the
				// removed server are not shown.
				this.ResetModeResultsForAllLicences();
				await this.RunDisplayPageLicenceChecks(true, true);
			}
			catch (Exception ex)
			{
				LicenseLogger.LicenseLog.Error(ex, errorMessage);
			}
		}

		private async Task ReconfigureAndRefreshAfterRemovalAsync(string errorMessage)
		{
			this.MainViewModel.ShowBusyOverlay(TranslationManager.Translate("OverlaySynchronizing"));
			try
			{
				// Reconfiguration runs on a background thread, and the quiet helper is given its
				// own failure text.
				await Task.Run(() => this.ReconfigureLicensingQuietly("Failed to reconfigure licensing after removing network server"));
				await this.RefreshAvailabilityAfterRemovalAsync(errorMessage);
			}
			catch (Exception ex)
			{
				LicenseLogger.LicenseLog.Error(ex, errorMessage);
			}
			finally
			{
				this.MainViewModel.HideBusyOverlay();
			}
		}

		private async Task ReconfigureAndRefreshServerListAfterRemovalAsync(string errorMessage)
		{
			this.MainViewModel.ShowBusyOverlay(TranslationManager.Translate("OverlaySynchronizing"));
			try
			{
				await Task.Run(() => this.ReconfigureLicensingQuietly("Failed to reconfigure licensing after removing network server"));
				// Network results are always cleared. They are filled again only when servers
				// remain and Network is still one of the service's modes.
				this.ResetNetworkResultsForAllLicences();
				if (this.HasConfiguredServers && this.LicenseService?.LicenseModes?.Contains(MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Network) == true)
				{
					await this.RunCheckWithElapsedOverlay(
						TranslationManager.Translate("OverlayCheckingNetworkLicence"),
						() => this.PopulateNetworkResultsForAllLicencesAsync());
				}
			}
			catch (Exception ex)
			{
				LicenseLogger.LicenseLog.Error(ex, errorMessage);
			}
			finally
			{
				this.MainViewModel.HideBusyOverlay();
			}
		}

		/// <summary>
		/// This delegates to the workflow. It is called after every list change, before the sync to
		/// the configuration.
		/// </summary>
		private void RefreshServerPriorities() => this.NetworkLicenceWorkflow.RefreshServerPriorities();

		private void SyncNetworkServersToConfiguration() => this.NetworkLicenceWorkflow.SyncServersToConfiguration();


		private void ChangeCloudKey()
		{
			// The stored registration token and both key fields are cleared, and the last
			// successful cloud check key is reset to null so no earlier key is remembered.
			ScpConfigFileUtils.ClearRegistrationToken();
			this.CurrentCloudKey = string.Empty;
			this.LicenceKey = string.Empty;
			this._lastSuccessfulCloudCheckKey = null;
		}

		private async Task RevokeLeaseKey(string entitlementId)
		{
			// An empty entitlement id is ignored.
			if (string.IsNullOrEmpty(entitlementId))
			{
				return;
			}

			try
			{
				this.MainViewModel.SetInformationBar(TranslationManager.Translate("RevokingLeaseKeyPleaseWait"), InformationBarStates.Information);

				// When reset-and-return is allowed, the lease must be cancelled first; if
				// cancelling fails, the method stops and keeps the entitlement. Otherwise the
				// entitlement is only removed locally.
				if (this.AllowResetAndReturn && !await this.CancelLease(entitlementId))
				{
					return;
				}

				this.RemoveEntitlement(entitlementId);
				this.NotifyLeaseKeysChanged();

				// If the app moved to another mode, that path already set the success message and
				// navigated, so licensing is not reconfigured here.
				if (await this.TrySwitchAwayFromLeaseMode())
				{
					return;
				}

				this.LicenseService.ConfigureLicensing();
				await this.CheckAvailableProductLicenses();
				this.MainViewModel.SetInformationBar(TranslationManager.Translate("LeaseKeyRevoked"), InformationBarStates.Success);
			}
			catch (Exception ex)
			{
				LicenseLogger.LicenseLog.Error(ex, "Failed to revoke lease key {entitlementId}", entitlementId);
				this.MainViewModel.ErrorMessage = TranslationManager.Translate("FailedToRevokeLeaseKey", ex.Message);
			}
		}

		private async Task<bool> TrySwitchAwayFromLeaseMode()
		{
			// The app switches away only once the last lease key is gone and at least one other
			// mode remains. It then navigates to the page for the first remaining mode.
			if (this._entitlementIds.Count > 0)
			{
				return false;
			}

			var remainingModes = this.GetRemainingModesAfterRemoving(MELVENIX.One.Licensing.Thales.Enums.LicenseMode.Lease);
			if (remainingModes.Count == 0)
			{
				return false;
			}

			this.SwitchToRemainingModes(remainingModes);
			this.MainViewModel.SetInformationBar(TranslationManager.Translate("LeaseKeyRevoked"), InformationBarStates.Success);
			await this.NavigateToPage(remainingModes[0]);
			return true;
		}

		private void NotifyLeaseKeysChanged()
		{
			LicenseLogger.LicenseLog.Debug(
				"NotifyLeaseKeysChanged: _entitlementIds.Count={count}, IsLeaseMode={isLease}, HasMultipleLeaseKeys={hasMultiple}, HideAdvancedView={hide}, ShowTabbedLeaseView={tabbed}",
				this._entitlementIds.Count, this.IsLeaseMode, this.HasMultipleLeaseKeys, this.HideAdvancedView, this.ShowTabbedLeaseView);
			this.OnPropertyChanged(nameof(this.ActivatedLeaseKeys));
			this.OnPropertyChanged(nameof(this.HasActivatedLeaseKeys));
			this.OnPropertyChanged(nameof(this.HasMultipleLeaseKeys));
			this.OnPropertyChanged(nameof(this.ShowCombinedLeaseView));
			this.OnPropertyChanged(nameof(this.ShowTabbedLeaseView));
			this.RefreshLeaseKeyGroups();
		}

		// Rebuilds LeaseKeyGroups from _entitlementIds, grouping the licences
		// associated with each key via IsLicenceAssociatedWithKey.
		internal void RefreshLeaseKeyGroups()
		{
			// The old wrappers are disposed before LeaseKeyGroups is replaced, because they cannot
			// be reached once the list is swapped.
			this.DisposeLicenseWrappers();

			var groups = new List<LeaseKeyGroup>();
			// keyIndex counts only keys that have licences, so the labels stay consecutive. For
			// ids A, B and C where B has no licences, the labels are "Key 1 (A)" and "Key 2 (C)".
			int keyIndex = 1;
			foreach (var entitlementId in this._entitlementIds)
			{
				var licencesForKey = this.Licences
					.Where(l => IsLicenceAssociatedWithKey(l, entitlementId))
					.Select(l => new KeyScopedLicenceView(l, entitlementId))
					.ToList();
				if (licencesForKey.Count == 0)
				{
					continue;
				}
				groups.Add(new LeaseKeyGroup
				{
					EntitlementId = entitlementId,
					DisplayLabel = $"Key {keyIndex} ({entitlementId})",
					Licences = licencesForKey
				});
				keyIndex++;
			}
			this.LeaseKeyGroups = groups;
			this.OnPropertyChanged(nameof(this.LeaseKeyGroups));
			this.OnPropertyChanged(nameof(this.ShowDeviceLockedResultsSection));
			this.OnPropertyChanged(nameof(this.ShowAnyResultsSection));
			this.OnPropertyChanged(nameof(this.DeviceLockedLicenceTabHeader));

			// Re-fire the computed properties so the page gets a fresh binding read.
			this.OnPropertyChanged(nameof(this.AnyLicensesAvailableForActivationOrSelected));
			this.OnPropertyChanged(nameof(this.AnyLicensesExplicitDeviceLockSelectableForCurrentTab));
			this.OnPropertyChanged(nameof(this.ShowLeaseSelectAll));
			this.OnPropertyChanged(nameof(this.AnyLicensesSelectedForActivationForCurrentTab));

			// Once the groups change, this makes sure the selected result tab is one that is still
			// visible.
			this.EnsureVisibleResultTabSelected();
		}

		private void DisposeLicenseWrappers()
		{
			foreach (var licence in this.LeaseKeyGroups.SelectMany(g => g.Licences))
			{
				licence.Dispose();
			}
		}

		internal static bool IsLicenceAssociatedWithKey(LicenceInfoViewModel licence, string entitlementId)
		{
			// An activated licence with a chosen entitlement matches on the chosen id, on a lease
			// product or on its included keys. All comparisons here ignore case.
			if (licence.IsAvailable && !string.IsNullOrEmpty(licence.SelectedEntitlementId))
			{
				return IsActivatedProductAssociatedWithKey(licence, entitlementId);
			}

			if (licence.AvailableLeaseProductViewModels.Any(lp =>
				string.Equals(lp.EntitlementId, entitlementId, StringComparison.OrdinalIgnoreCase)))
			{
				return true;
			}

			// A non-empty included-keys list that lacks this id rules the key out.
			if (licence.IncludedWithTheseKeys.Count > 0 &&
				!licence.IncludedWithTheseKeys.Contains(entitlementId, StringComparer.OrdinalIgnoreCase))
				return false;

			// At this point an available licence needs a non-empty included list, which already
			// contains the id. An unavailable licence with an empty list matches every key.
			return licence.IsAvailable
				? licence.IncludedWithTheseKeys.Count > 0 &&
				  licence.IncludedWithTheseKeys.Contains(entitlementId, StringComparer.OrdinalIgnoreCase)
				: licence.IncludedWithTheseKeys.Count == 0 ||
				  licence.IncludedWithTheseKeys.Contains(entitlementId, StringComparer.OrdinalIgnoreCase);
		}

		private static bool IsActivatedProductAssociatedWithKey(LicenceInfoViewModel licence, string entitlementId)
		{
			// The licence matches on the chosen entitlement id, on any lease product with this id,
			// or on its included keys.
			return string.Equals(licence.SelectedEntitlementId, entitlementId, StringComparison.OrdinalIgnoreCase) ||
				HasLeaseProductForEntitlement(licence, entitlementId) ||
				licence.IncludedWithTheseKeys.Contains(entitlementId, StringComparer.OrdinalIgnoreCase);
		}

		private static bool HasLeaseProductForEntitlement(LicenceInfoViewModel licence, string entitlementId)
		{
			return licence.AvailableLeaseProductViewModels.Any(leaseProduct =>
				string.Equals(leaseProduct.EntitlementId, entitlementId, StringComparison.OrdinalIgnoreCase));
		}

		private void NotifyAccessKeysChanged()
		{
			// Both access-key properties are raised so bindings re-read the list and its has-any
			// flag.
			this.OnPropertyChanged(nameof(this.ConfiguredAccessKeys));
			this.OnPropertyChanged(nameof(this.HasConfiguredAccessKeys));
		}
	}
}
