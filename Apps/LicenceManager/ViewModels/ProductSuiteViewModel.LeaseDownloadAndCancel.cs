/*
 * Downloads and cancels lease licences for the product suite view and rebuilds lease availability
 * from the entitlement service. A download marks the selected licence view models busy, then
 * downloads and synchronizes each distinct entitlement in turn. It then reconfigures licensing,
 * re-reads product and lease availability, and deselects and refreshes the models. Availability
 * refresh fetches every known entitlement, clears the lease products of the ones that answered and
 * rebuilds them, keeping earlier state for the ones that failed. Cancellation either returns a
 * whole entitlement or one product key, and then resets the local licence state and the stored
 * entitlement and key associations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MELVENIX.One.Licensing.Thales.DTO;
using MELVENIX.One.Licensing.Thales.Enums;
using MELVENIX.One.Licensing.Thales.LicenseManager.Services;
using Avalonia.Threading;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels
{
	public partial class ProductSuiteViewModel : ViewModelBase
	{
		/// <summary>
		/// Downloads the specified product licenses using lease mechanism
		/// </summary>
		public async Task DownloadLeaseLicense(params LicenceInfoViewModel[] selectedProductLicenseViewModels)
		{
			MainViewModel.ShowBusyOverlay(TranslationManager.Translate("OverlaySynchronizing"));
			try
			{
				PrepareLeaseDownload(selectedProductLicenseViewModels);

				if (!await DownloadSelectedLeaseLicenses(selectedProductLicenseViewModels))
				{
					HandleLeaseSynchronizationFailure(selectedProductLicenseViewModels);
					// This return leaves through the finally, so the property notifications and
					// selection resets below do not run on this path.
					return;
				}

				await RefreshLeaseDownloadAvailability();
				CompleteLeaseDownload(selectedProductLicenseViewModels);
				MainViewModel.SetInformationBar(TranslationManager.Translate("OK"), InformationBarStates.Success, false, false);
			}
			catch (Exception ex)
			{
				HandleLeaseDownloadFailure(selectedProductLicenseViewModels, ex);
			}
			finally
			{
				MainViewModel.HideBusyOverlay();
			}

			// Reached after a successful download or a caught exception.
			OnPropertyChanged(nameof(ActivatingLeaseLicenseAndLicenseAvailable));
			OnPropertyChanged(nameof(AnyLicensesAvailableForActivation));
			OnPropertyChanged(nameof(AnyLicensesAvailableForActivationOrFromConfigMode));
			OnPropertyChanged(nameof(AnyLicensesSelectedForActivation));
			OnPropertyChanged(nameof(AnyLicensesAvailableForActivationAndNoneActive));
			OnPropertyChanged(nameof(ActivatedALeaseLicense));
			AllExtensionsSelectedForActivation = false;
			AllProductsSelectedForActivation = false;
			AllSelectedForActivation = false;
		}

		private void PrepareLeaseDownload(LicenceInfoViewModel[] selectedProductLicenseViewModels)
		{
			// Sets ActivatedALeaseLicense before any download, so bindings that depend on it
			// change while the download is still running.
			MainViewModel.SetInformationBar(TranslationManager.Translate("DownloadingLeaseLicencesPleaseWait"), InformationBarStates.Information, true, false);
			foreach (var productLicenseViewModel in selectedProductLicenseViewModels)
			{
				productLicenseViewModel.IsBusy = true;
				productLicenseViewModel.IsDownloadable = false;
			}
			ActivatedALeaseLicense = true;
			OnPropertyChanged(nameof(AnyLicensesAvailableForActivation));
			OnPropertyChanged(nameof(AnyLicensesAvailableForActivationOrFromConfigMode));
			OnPropertyChanged(nameof(AnyLicensesSelectedForActivation));
		}

		/// <summary>
		/// Downloads and persists leases for each selected entitlement.
		/// </summary>
		private async Task<bool> DownloadSelectedLeaseLicenses(LicenceInfoViewModel[] selectedProductLicenseViewModels)
		{
		// Several selected models can share one entitlement and are then downloaded once. Distinct
		// here is ordinal and case-sensitive, while matching in
		// GetExpectedFeatureNamesForEntitlement ignores case. Null or empty IDs are skipped.
		var entitlementIds = selectedProductLicenseViewModels.Select(p => p.SelectedEntitlementIdForActivation).Distinct();
		foreach (var entitlementId in entitlementIds)
		{
		if (string.IsNullOrEmpty(entitlementId))
		continue;

				await DownloadAndPersistLeaseForEntitlement(entitlementId, selectedProductLicenseViewModels);

				// SRS: Synchronize before refreshing availability.
				if (!await ForceLeaseSynchronization(
					"Forcing device-locked licence synchronization for entitlement " + entitlementId,
					entitlementId,
					GetExpectedFeatureNamesForEntitlement(entitlementId, selectedProductLicenseViewModels)))
				{
					// Stops at the first entitlement whose synchronization fails, so later
					// entitlements are not downloaded.
					return false;
				}
			}
		return true;
}

		/// <summary>
		/// Collects the non-blank feature names of every selected model whose entitlement matches,
		/// ignoring case, without duplicates. Example: A (E1, [F1, F2]) and B (e1, [f2, ""]) with
		/// "E1" give [F1, F2], because f2 repeats F2 and "" is dropped.
		/// </summary>
		internal static string[] GetExpectedFeatureNamesForEntitlement(
			string? entitlementId,
			IEnumerable<LicenceInfoViewModel> selectedProductLicenseViewModels)
		{
			return selectedProductLicenseViewModels
				.Where(p => string.Equals(p.SelectedEntitlementIdForActivation, entitlementId, StringComparison.OrdinalIgnoreCase))
				.SelectMany(p => p.FeatureNames)
				.Where(name => !string.IsNullOrWhiteSpace(name))
				.Distinct(StringComparer.OrdinalIgnoreCase)
				.ToArray();
		}

		/// <summary>
		/// Only clears IsBusy; IsDownloadable keeps the value PrepareLeaseDownload set.
		/// </summary>
		private static void HandleLeaseSynchronizationFailure(LicenceInfoViewModel[] selectedProductLicenseViewModels)
		{
			foreach (var productLicenseViewModel in selectedProductLicenseViewModels)
			{
				productLicenseViewModel.IsBusy = false;
			}
		}

		/// <summary>
		/// Refreshes license configuration and product/lease availability.
		/// </summary>
		private async Task RefreshLeaseDownloadAvailability()
		{
			MainViewModel.SetInformationBar(TranslationManager.Translate("RefreshingAvailabilityPleaseWait"), InformationBarStates.Information, true, false);
			// Licensing is reconfigured before the availability checks so they read the new
			// configuration.
			LicenseService.ConfigureLicensing();
			
			await CheckAvailableProductLicenses();
			await RefreshLeaseAvailabilityIfNeeded();

			RefreshProductAvailability();
			RefreshLeaseKeyGroups();
			
			// Refresh each lease access key status
			RefreshLeaseAccessKeyStatuses();
		}

		/// <summary>
		/// The lease entitlement query runs only in lease mode.
		/// </summary>
		private async Task RefreshLeaseAvailabilityIfNeeded()
		{
			if (IsLeaseMode)
			{
				await GetLeaseLicenceAvailability();
			}
		}

		/// <summary>
		/// Synchronizes licences and refreshes lease availability.
		/// </summary>
		private async Task SynchronizeAndRefreshLeaseAvailability()
		{
			MainViewModel.UpdateBusyOverlayDetail(TranslationManager.Translate("OverlayCheckingAvailability"));
			MainViewModel.SetInformationBar(TranslationManager.Translate("RefreshingAvailabilityPleaseWait"), InformationBarStates.Information, true, false);
			// The synchronize flag is set only around this first configuration and the sync call.
			// The finally clears it even if synchronization throws, and ConfigureLicensing is then
			// called again with the flag cleared before availability is read.
			LicenseService.DoSynchronizeLicences = true;
			try
			{
				LicenseService.ConfigureLicensing();
				// Force synchronization before getting license availability
				await SynchronizeLicensesWithRetry(null, null);
			}
			finally
			{
				LicenseService.DoSynchronizeLicences = false;
			}
			LicenseService.ConfigureLicensing();

			await CheckAvailableProductLicenses();
			await GetLeaseLicenceAvailability();
			RefreshProductAvailability();
			RefreshLeaseKeyGroups();
		}

		private void CompleteLeaseDownload(LicenceInfoViewModel[] selectedProductLicenseViewModels)
		{
			// Deselects every model before any Refresh call, so each refreshed view shows the
			// cleared selection.
			MainViewModel.UpdateBusyOverlayDetail(TranslationManager.Translate("OverlayRefreshingView"));
			foreach (var productLicenseViewModel in selectedProductLicenseViewModels)
			{
				productLicenseViewModel.IsSelectedForActivation = false;
			}

			MainViewModel.SetInformationBar(TranslationManager.Translate("RefreshingViewPleaseWait"), InformationBarStates.Information, true, false);
			foreach (var productLicenseViewModel in selectedProductLicenseViewModels)
			{
				productLicenseViewModel.Refresh();
			}
		}

		/// <summary>
		/// Shows the exception message and makes the models downloadable again so the user can
		/// retry.
		/// </summary>
		private void HandleLeaseDownloadFailure(LicenceInfoViewModel[] selectedProductLicenseViewModels, Exception exception)
		{
			MainViewModel.SetInformationBar($"Error: '{exception.Message}'", InformationBarStates.Error, true, true);
			foreach (var productLicenseViewModel in selectedProductLicenseViewModels)
			{
				productLicenseViewModel.IsBusy = false;
				productLicenseViewModel.IsDownloadable = true;
			}
		}

		/// <summary>
		/// Applies only to non-extension licences, and only when the configuration asks for
		/// mutually exclusive products. In that case every product gets the same flag: if any
		/// product is available via lease, downloads are disabled on all of them. Otherwise nothing
		/// is changed.
		/// </summary>
		public void RefreshProductAvailability()
		{
			var productLicenseViewModels = Licences.Where(l => !l.IsExtension);
			var anyLeasesAvailable = productLicenseViewModels.Any(l => l.IsAvailableViaLease);
			if(LicenseService?.LicenseConfiguration?.MutuallyExclusiveProductSelection == true)
			{
				foreach (var productLicenseViewModel in productLicenseViewModels)
				{
					productLicenseViewModel.DownloadDisabledDueToMutuallyExclusiveProduct = anyLeasesAvailable;
					productLicenseViewModel.Refresh();
				}				
			}
		}

		/// <summary>
		/// Refreshes all licenses in the AllLicences collection and updates the UI state.
		/// </summary>
		public void RefreshAllLicenses()
		{
			foreach (var licenseViewModel in AllLicences)
			{
				licenseViewModel.Refresh();
			}
			
			// Refresh UI state related to license selection
			OnPropertyChanged(nameof(AnyLicensesSelectedForActivation));
		}

		/// <summary>
		/// Returns a whole entitlement: every licence whose selected entitlement matches, ignoring
		/// case, or that lists the ID among its included keys.
		/// </summary>
		public async Task<bool> CancelLease(string entitlementId)
		{
			// ToArray fixes the set of models, because ClearAndRefreshAfterCancel empties
			// SelectedEntitlementId. A lazy query would then miss them when the finally resets
			// IsBusy.
			var productLicenseViewModels = AllLicences.Where(l =>
				string.Equals(l.SelectedEntitlementId, entitlementId, StringComparison.OrdinalIgnoreCase)
				|| l.IncludedWithTheseKeys.Contains(entitlementId, StringComparer.OrdinalIgnoreCase)).ToArray();

			try
			{
				foreach (var productLicenseViewModel in productLicenseViewModels)
				{
					productLicenseViewModel.IsBusy = true;
					productLicenseViewModel.ProgressLevel = 0;
				}
				await new LeaseHandler(LicenseService).Cancel(entitlementId);

				ClearAndRefreshAfterCancel(productLicenseViewModels);
				return true;
			}
			catch (Exception ex)
			{
				// Failure is reported through ErrorMessage and a false result instead of throwing.
				MainViewModel.ErrorMessage = TranslationManager.Translate("FailedToCancelLease", ex.Message);
				return false;
			}
			finally
			{
				foreach (var productLicenseViewModel in productLicenseViewModels)
				{
					productLicenseViewModel.IsBusy = false;
				}
			}
		}

		/// <summary>
		/// Takes the entitlement and product key currently selected on the model.
		/// </summary>
		public Task<bool> CancelLease(LicenceInfoViewModel productLicenseViewModel)
		{
			return CancelLease(productLicenseViewModel, productLicenseViewModel.SelectedEntitlementId, productLicenseViewModel.SelectedProductKey);
		}

		/// <summary>
		/// Returns a single product key of an entitlement, and only after checking that the pair
		/// matches a lease product the model knows about. IsBusy is set inside the try, so the
		/// finally clears it on both rejection paths.
		/// </summary>
		public async Task<bool> CancelLease(
			LicenceInfoViewModel productLicenseViewModel,
			string? entitlementId,
			Guid productKey)
		{
			try
			{
				LicenseLogger.LicenseLog.Information(
					"[Lease Return] Resolving cancellation target: product={Product}, entitlement={Entitlement}, productKey={ProductKey}, leaseAvailable={LeaseAvailable}",
					productLicenseViewModel.Name, entitlementId, productKey, productLicenseViewModel.IsAvailableViaLease);

				productLicenseViewModel.IsBusy = true;
				productLicenseViewModel.ProgressLevel = 0;

				// An empty product key or entitlement means the target is unknown, so nothing is
				// sent.
				if (string.IsNullOrEmpty(entitlementId) || productKey == Guid.Empty)
				{
					LicenseLogger.LicenseLog.Warning(
						"[Lease Return] Product return rejected because its exact target could not be resolved: product={Product}, entitlement={Entitlement}, productKey={ProductKey}",
						productLicenseViewModel.Name, entitlementId, productKey);
					MainViewModel.ErrorMessage = TranslationManager.Translate(
						"FailedToCancelLease",
						"The owning entitlement and product key could not be determined. No licences were returned.");
					return false;
				}

				// Entitlement IDs are compared ignoring case; product keys must be equal.
				if (!productLicenseViewModel.AvailableLeaseProductViewModels.Any(leaseProduct =>
					    string.Equals(leaseProduct.EntitlementId, entitlementId, StringComparison.OrdinalIgnoreCase)
					    && leaseProduct.ProductKey == productKey))
				{
					LicenseLogger.LicenseLog.Warning(
						"[Lease Return] Product return rejected because the product key is not associated with the entitlement: product={Product}, entitlement={Entitlement}, productKey={ProductKey}",
						productLicenseViewModel.Name, entitlementId, productKey);
					MainViewModel.ErrorMessage = TranslationManager.Translate(
						"FailedToCancelLease",
						"The product key does not belong to the selected entitlement. No licences were returned.");
					return false;
				}

				LicenseLogger.LicenseLog.Information(
					"[Lease Return] Cancelling by entitlement and product key: product={Product}, entitlement={Entitlement}, productKey={ProductKey}",
					productLicenseViewModel.Name, entitlementId, productKey);

				// Only this one product key is cancelled under the entitlement.
				await new LeaseHandler(LicenseService).Cancel(entitlementId, [productKey]);

				ClearAndRefreshAfterCancel([productLicenseViewModel]);
				LicenseLogger.LicenseLog.Information("[Lease Return] Local product state cleared after cancellation: product={Product}", productLicenseViewModel.Name);
				return true;
			}
			catch (Exception ex)
			{
				LicenseLogger.LicenseLog.Error(ex,
					"[Lease Return] Cancellation failed: product={Product}, entitlement={Entitlement}, productKey={ProductKey}",
					productLicenseViewModel.Name, entitlementId, productKey);
				MainViewModel.ErrorMessage = TranslationManager.Translate("FailedToCancelLease", ex.Message);
				return false;
			}
			finally
			{
				productLicenseViewModel.IsBusy = false;
			}
		}

		/// <summary>
		/// Resets each model to a downloadable, unavailable state with no entitlement, product key
		/// or selected lease products. It then removes the stored entitlement and key associations
		/// for that product name. Each model has its own try, so one failure is logged and the
		/// others are still cleared. The outer catch logs only at debug level, and the caller still
		/// reports success.
		/// </summary>
		private void ClearAndRefreshAfterCancel(LicenceInfoViewModel[] productLicenseViewModels)
		{
			try
			{
				var licenseConfiguration = LicenseService.LicenseConfiguration;
				foreach (var productLicenseViewModel in productLicenseViewModels)
				{
					try
					{
						productLicenseViewModel.IsDownloadable = true;
						productLicenseViewModel.IsAvailable = false;
						productLicenseViewModel.IsAvailableViaLeaseResult = false;
						productLicenseViewModel.SelectedEntitlementId = string.Empty;
						productLicenseViewModel.SelectedProductKey = Guid.Empty;

						foreach (var leaseProduct in productLicenseViewModel.AvailableLeaseProductViewModels)
							leaseProduct.IsSelected = false;

						productLicenseViewModel.Refresh();

						licenseConfiguration?.ClearAssociatedEntitlementId(productLicenseViewModel.Name);
						licenseConfiguration?.ClearAssociatedProductKey(productLicenseViewModel.Name);
					}
					catch (Exception ex)
					{
						LicenseLogger.LicenseLog.Error(ex, "Failed to clear and refresh product '{ProductName}' after cancel", productLicenseViewModel.Name);
					}
				}

				// Reset after the loop so bindings see that no lease licence is active.
				ActivatedALeaseLicense = false;
				OnPropertyChanged(nameof(ActivatedALeaseLicense));
				OnPropertyChanged(nameof(AnyLicensesAvailableForActivation));
				OnPropertyChanged(nameof(AnyLicensesAvailableForActivationOrFromConfigMode));
				OnPropertyChanged(nameof(AnyLicensesAvailableForActivationAndNoneActive));
				OnPropertyChanged(nameof(AnyLicensesSelectedForActivation));
				ReconfigureLicensingQuietly("Failed to reconfigure licensing after cancelling lease");
				RefreshProductAvailability();
			}
			catch (Exception ex)
			{
				LicenseLogger.LicenseLog.Debug(ex, "Failed to clear and refresh after cancel");
			}
		}

		/// <summary>
		/// Returns true only if every entitlement answered and none was reported unavailable.
		/// </summary>
		private async Task<bool> GetLeaseLicenceAvailability()
		{
			MainViewModel.SetInformationBar(TranslationManager.Translate("CheckingLeaseLicensesPleaseWait"), InformationBarStates.Information, true, false);
			
			// Created on first use, because RefreshEntitlementAsync reads the field with a
			// null-forgiving operator.
			_emsLicenseApi ??= new EMSLicenseApi();

			var (refreshedEntitlements, allEntitlementsRefreshed, hasUnavailableEntitlement) =
				await RefreshLeaseEntitlementsAsync();

			// The combined flag lets ProcessLeaseEntitlement show its success bar only when every
			// entitlement refreshed and all were available.
			await ProcessRefreshedLeaseEntitlementsAsync(
				refreshedEntitlements,
				allEntitlementsRefreshed && !hasUnavailableEntitlement);

			// A failed refresh takes priority over an unavailable entitlement; only one warning is
			// shown.
			if (!allEntitlementsRefreshed)
			{
				MainViewModel.SetInformationBar(
					TranslationManager.Translate("LeaseEntitlementRefreshFailed"),
					InformationBarStates.Warning,
					false,
					true);
			}
			else if (hasUnavailableEntitlement)
			{
				MainViewModel.SetInformationBar(
					TranslationManager.Translate("LeaseEntitlementNotAvailable"),
					InformationBarStates.Warning,
					false,
					true);
			}

			AutoSelectBestProductKeys();
			AttributeUnattributedLeaseProducts();

			var (availabilityMessage, availabilityState) = GetLeaseAvailabilityStatus();
			// The availability summary replaces the bar only on full success, so any warning above
			// stays visible.
			if (allEntitlementsRefreshed && !hasUnavailableEntitlement)
				MainViewModel.SetInformationBar(availabilityMessage, availabilityState, true, false);

			OnPropertyChanged(nameof(ActivatingLeaseLicenseAndLicenseAvailable));
			OnPropertyChanged(nameof(AnyLicensesAvailableForActivation));
			OnPropertyChanged(nameof(AnyLicensesAvailableForActivationOrFromConfigMode));
			OnPropertyChanged(nameof(AnyLicensesAvailableForActivationAndNoneActive));
			OnPropertyChanged(nameof(ShowAllExtensionsSelectedForActivation));
			OnPropertyChanged(nameof(ShowForceLeaseSynchronization));

			LicenseService.LicenseConfiguration?.SaveConfiguration("");
			RefreshLeaseKeyGroups();
		
			return allEntitlementsRefreshed && !hasUnavailableEntitlement;
		}

		/// <summary>
		/// Checks the stored entitlements one by one, with a 1-based counter for the progress text.
		/// Only entitlements that came back with data are returned. Both flags are built up across
		/// all entitlements.
		/// </summary>
		private async Task<(List<(string EntitlementId, Entitlement Entitlement)> Entitlements, bool AllRefreshed, bool HasUnavailableEntitlement)> RefreshLeaseEntitlementsAsync()
		{
			var entitlementNumber = 1;
			var refreshedEntitlements = new List<(string EntitlementId, Entitlement Entitlement)>();
			var allEntitlementsRefreshed = true;
			var hasUnavailableEntitlement = false;

			// Iterates over a copy, so changes to the collection during the awaited calls do not
			// affect the loop.
			foreach (var entitlementId in _entitlementIds.ToList())
			{
				MainViewModel.SetInformationBar(
					TranslationManager.Translate("CheckingEntitlementLicensesPleaseWait", (entitlementNumber++).ToString()),
					InformationBarStates.Information,
					true,
					false);

				var (entitlement, refreshWasSuccessful, entitlementWasUnavailable) =
					await RefreshEntitlementAsync(entitlementId);
				if (entitlement is null)
				{
					// RefreshEntitlementAsync sets its second flag only on the exception paths, so
					// any failed request clears allEntitlementsRefreshed. A missing entitlement
					// leaves that flag alone and sets hasUnavailableEntitlement instead.
					allEntitlementsRefreshed &= !refreshWasSuccessful;
					hasUnavailableEntitlement |= entitlementWasUnavailable;
					continue;
				}

				refreshedEntitlements.Add((entitlementId, entitlement));
			}

			return (refreshedEntitlements, allEntitlementsRefreshed, hasUnavailableEntitlement);
		}

		private async Task ProcessRefreshedLeaseEntitlementsAsync(
			List<(string EntitlementId, Entitlement Entitlement)> refreshedEntitlements,
			bool allEntitlementsRefreshed)
		{
			// With nothing refreshed, existing lease state is left untouched.
			if (refreshedEntitlements.Count == 0)
				return;

			// Only lease products of the refreshed entitlements are cleared, so products from
			// entitlements that failed to refresh keep their previous state.
			ClearLeaseAvailabilityStateForEntitlements(refreshedEntitlements.Select(x => x.EntitlementId));

			foreach (var (entitlementId, entitlement) in refreshedEntitlements)
			{
				await ProcessLeaseEntitlement(entitlementId, entitlement, allEntitlementsRefreshed);
			}
		}

		/// <summary>
		/// Returns the entitlement, or null with flags. (null, false, true) means the service
		/// returned nothing, and the local entitlement, access key and product state are then
		/// removed. (null, true, false) means the request or its data failed, and local state is
		/// kept.
		/// </summary>
		private async Task<(Entitlement? Entitlement, bool RefreshWasSuccessful, bool EntitlementWasUnavailable)> RefreshEntitlementAsync(string entitlementId)
		{
			try
			{
				var entitlement = await _emsLicenseApi!.GetEntitlement(entitlementId);
				if (entitlement is null)
				{
					CleanUpEntitlementAndAccessKey(entitlementId);
					ResetProductLicenceStateForEntitlement(entitlementId);
					ClearLeaseAvailabilityStateForEntitlements([entitlementId]);
					MainViewModel.SetInformationBar(
						TranslationManager.Translate("LeaseEntitlementNotAvailable"),
						InformationBarStates.Warning,
						false,
						true);
					return (null, false, true);
				}

				if (entitlement?.Customer is null || entitlement.ProductKeys is null)
				{
					// Thrown to the general catch below, so incomplete data is treated like a
					// failed refresh.
					throw new InvalidOperationException($"Entitlement {entitlementId} returned no usable data");
				}

				return (entitlement, false, false);
			}
			catch (HttpRequestException exception)
			{
				LicenseLogger.LicenseLog.Warning(
					exception,
					"Unable to refresh entitlement {entitlementId}; keeping the persisted entitlement because the result is unknown",
					entitlementId);
				MainViewModel.SetInformationBar(
					TranslationManager.Translate("LeaseEntitlementRefreshUnavailable"),
					InformationBarStates.Warning,
					false,
					true);
				return (null, true, false);
			}
			catch (TaskCanceledException exception)
			{
				LicenseLogger.LicenseLog.Warning(
					exception,
					"Unable to refresh entitlement {entitlementId}; keeping the persisted entitlement because the request timed out",
					entitlementId);
				MainViewModel.SetInformationBar(
					TranslationManager.Translate("LeaseEntitlementRefreshUnavailable"),
					InformationBarStates.Warning,
					false,
					true);
				return (null, true, false);
			}
			catch (Exception exception)
			{
				LicenseLogger.LicenseLog.Warning(
					exception,
					"Unable to refresh entitlement {entitlementId}; keeping the persisted entitlement because the refresh failed",
					entitlementId);
				MainViewModel.SetInformationBar(
					TranslationManager.Translate("LeaseEntitlementRefreshFailed"),
					InformationBarStates.Warning,
					false,
					true);
				return (null, true, false);
			}
		}

		/// <summary>
		/// Every processed entitlement overwrites CustomerId, so after the loop it holds the
		/// customer of the last one.
		/// </summary>
		private async Task ProcessLeaseEntitlement(string entitlementId, Entitlement entitlement, bool allEntitlementsRefreshed = true)
		{
			CustomerId = entitlement.Customer.Identifier;
			MainViewModel.SetInformationBar(TranslationManager.Translate("GettingProductKeysPleaseWait"), InformationBarStates.Information, true, false);
			var productKeys = GetActiveProductKeysFromEntitlement(entitlement);

			// The product list is rebuilt from the entitlement's keys only when the configuration
			// sources products from the entitlement service.
			if (LicenseService.LicenseConfiguration.PopulateProductListMethod == PopulateProductListMethod.FromEMS)
			{
				MainViewModel.SetInformationBar(TranslationManager.Translate("DownloadingProductKeysPleaseWait"), InformationBarStates.Information, true, false);
				UpdateLicencesWithProductsFromEntitlement(productKeys, Licences, "sesam.png");
			}
			
			MainViewModel.SetInformationBar(TranslationManager.Translate("UpdatingProductListPleaseWait"), InformationBarStates.Information, true, false);
			await UpdateProductLicencesFromEntitlement(entitlementId, productKeys);

			MainViewModel.SetInformationBar(TranslationManager.Translate("UpdatingViewPleaseWait"), InformationBarStates.Information, true, false);
			RefreshProductAvailability();
			
			if (allEntitlementsRefreshed)
			{
				MainViewModel.SetInformationBar(TranslationManager.Translate("OK"), InformationBarStates.Success, false, false);
			}
		}

		/// <summary>
		/// Clears lease results for every licence, whatever the entitlement.
		/// </summary>
		private void ClearLeaseAvailabilityState()
		{
			foreach (var productLicenseViewModel in AllLicences)
			{
				productLicenseViewModel.IsAvailableViaLeaseResult = false;
				productLicenseViewModel.AvailableLeaseProductViewModels = new();
			}
		}

		/// <summary>
		/// Keeps lease products whose entitlement is not in the given set, comparing IDs without
		/// case. A licence stays available via lease only if some remain. Example: a licence with
		/// lease products from E1 and E2, cleared for "e1", keeps the E2 entry and its flag stays
		/// true.
		/// </summary>
		private void ClearLeaseAvailabilityStateForEntitlements(IEnumerable<string> entitlementIds)
		{
			var refreshedEntitlementIds = entitlementIds.ToHashSet(StringComparer.OrdinalIgnoreCase);
			foreach (var productLicenseViewModel in AllLicences)
			{
				var retainedLeaseProducts = productLicenseViewModel.AvailableLeaseProductViewModels
					.Where(leaseProduct => !refreshedEntitlementIds.Contains(leaseProduct.EntitlementId))
					.ToList();
				productLicenseViewModel.AvailableLeaseProductViewModels = retainedLeaseProducts;
				productLicenseViewModel.IsAvailableViaLeaseResult = retainedLeaseProducts.Count > 0;
			}
		}
	}
}
