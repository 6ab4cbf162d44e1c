namespace MELVENIX.One.Licensing.Thales
{
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using System.Threading;
  using System.Threading.Tasks;
  using MELVENIX.One.Licensing.Thales.DTO;

  /// <summary>
  /// This class is a handler of leases, responsible for downloading, preparing licenses or cancelling provided licenses.
  ///
  /// Note: DownloadAllProducts method will download licenses defined by the product keys that are configured for provided entitlement ID. Therefore, despite the fact that this function defines "download all", it is not necessarily doing that, it depends on the entitlement setup. One piece of advice is to manually check if given entitlement ID is configured for all product keys (if it needs to be, this depends on licensing model).
  ///
  /// Note: Before preparing the queue for leases DownloadAllProducts or Download  or Cancel method must have been called.
  ///
  /// Note: Synchronization of lease queue can be done via calling LicenseService.SynchronizeLicensesAsync, or via Process synchroniser method (TrackAndSynchroniseProcess)
  /// </summary>
  public class LeaseHandler
  {
    internal const int MaxFingerprintingConcurrency = 20;

    private LicenseService licenseService;

    private readonly EMSLicenseApi _emsLicenseApi;
    /// <summary>
    /// Initializes a new instance of the <see cref="LeaseHandler"/> class.
    /// </summary>
    /// <param name="licenseService">Thales licence service</param>
    public LeaseHandler(LicenseService licenseService)
    {
      this.licenseService = licenseService;
      this._emsLicenseApi = new EMSLicenseApi();
    }

    /// <summary>
    /// Gets the fingerprint friendly name, which is a combination of machine name and username, since these are needed for fingerprinting process.
    /// </summary>
    private static string FingerprintFriendlyName => StringUtils.ReplaceUnsupportedThalesCharacters( Environment.MachineName + "_" + Environment.UserName, "%");

    /// <summary>
    /// Gets the fingerprint locking code, based on hardware and the operating system this application is running on. In contrast to the FingerprintFriendlyName property, locking code doesn't necessarily have to be unique.
    /// </summary>
    private static string FingerPrintLockingCode => LockingCodeUtils.GetPlatformLockingCode();

    /// <summary>
    /// This method downloads all the licences defined by the product keys for provided entitlement ID.
    ///
    /// Note: It could be any number of licences, it depends on entitlement setup. Be cautious if this is something that is needed (it might not be needed to download all licences for entitlement), often the business logic might need to work with specific product keys.
    /// </summary>
    /// <param name="entitlementId">Entitlement ID that the download will be done for</param>
    /// <returns>Awaitable Task</returns>
    public async Task DownloadAllProducts(string entitlementId)
    {
      Entitlement? entitlement = await this._emsLicenseApi.GetEntitlement(entitlementId);

      if (entitlement == null)
      {
        // An entitlement that can no longer be found is dropped from the local configuration, so
        // later runs skip it.
        this.licenseService.LicenseConfiguration?.RemoveEntitlementId(entitlementId);

        LicenseLogger.LicenseLog.Warning(
          "Entitlement {entitlementId} not found. Removed from configuration.", entitlementId);

        return;
      }

      // An entitlement with no product keys yields an empty array. Preparation still stores the
      // configuration and fingerprint but associates nothing.
      await this.Download(entitlementId, (entitlement.ProductKeys?.ProductKey ?? Array.Empty<ProductKey>()).Select(pk => pk.PkId).ToArray());
    }

    /// <summary>
    /// This method downloads licences defined by the provided product keys (it could be one or multiple product keys) for provided entitlement ID.
    /// </summary>
    /// <param name="entitlementId">Entitlement ID that the download will be done for</param>
    /// <param name="productKeys">Array of product keys that the licences are organised around</param>
    /// <returns>Awaitable Task</returns>
    public async Task Download(string entitlementId, Guid[] productKeys)
    {
      // On success the sync is limited to this entitlement. If the entitlement or customer is
      // missing, a full synchronisation still runs.
      if (await this.PrepareDownloadInternal(entitlementId, productKeys))
      {
        await this.licenseService.SynchronizeLicensesAsync(entitlementId);
      }
      else
      {
        await this.licenseService.SynchronizeLicensesAsync();
      }
    }

    /// <summary>
    /// Prepares lease downloads for the provided entitlement and product keys without performing licence synchronisation.
    /// </summary>
    /// <param name="entitlementId">Entitlement ID that the download will be done for</param>
    /// <param name="productKeys">Array of product keys that the licences are organised around</param>
    /// <returns>Awaitable Task</returns>
    public Task PrepareDownload(string entitlementId, Guid[] productKeys)
    {
      return this.PrepareDownloadInternal(entitlementId, productKeys);
    }

    /// <summary>
    /// Returns true only once every product key has been associated. Returns false when the
    /// entitlement or its customer ID is missing.
    /// </summary>
    private async Task<bool> PrepareDownloadInternal(string entitlementId, Guid[] productKeys)
    {
      LicenseLogger.LicenseLog.Information(
        "Downloading licence for product(s) {productKeys} with entitlement {entitlementId}", productKeys, entitlementId);

      Entitlement? entitlement = await this._emsLicenseApi.GetEntitlement(entitlementId);

      if (entitlement == null)
      {
        this.licenseService.LicenseConfiguration?.RemoveEntitlementId(entitlementId);

        LicenseLogger.LicenseLog.Warning(
          "Entitlement {entitlementId} not found. Removed from configuration.", entitlementId);

        return false;
      }

      Guid? customerId = entitlement.Customer?.Identifier;

      // Without a customer ID, fingerprints cannot be searched or added. Returning false makes
      // Download fall back to a synchronisation with no entitlement.
      if (!customerId.HasValue)
      {
        return false;
      }

      LicenseLogger.LicenseLog.Information(
        "Storing customer Id: '{customerId}' and fingerprint friendly name: '{fingerprintFriendlyName}'",
        customerId, LeaseHandler.FingerprintFriendlyName);

      // The customer ID and friendly name are stored before ConfigureLicensing, so that
      // configuration runs with them in place. This happens before any fingerprint is looked up or
      // added.
      ScpConfigFileUtils.StoreCustomerId(customerId.Value);
      ScpConfigFileUtils.StoreFingerprintFriendlyName(LeaseHandler.FingerprintFriendlyName);
      this.licenseService.ConfigureLicensing();

      LicenseLogger.LicenseLog.Information(
        "Searching for fingerprints for customer {customerId}", customerId);

      // SingleOrDefault throws if the search returns more than one fingerprint for this friendly
      // name. A null search result becomes a null fingerprint, which leads to generating a new
      // one.
      Fingerprint? fingerprint = (await this._emsLicenseApi.SearchFingerprints(customerId.Value, entitlementId, LeaseHandler.FingerprintFriendlyName))?.SingleOrDefault();

      if (fingerprint == default)
      {
        LicenseLogger.LicenseLog.Information(
          "Fingerprint not found for customer {customerId} and entitlement {entitlementId}. Generating fingerprint", customerId, entitlementId);
        var fingerprintTxt = this.licenseService.GenerateFingerprint(LeaseHandler.FingerPrintLockingCode);
        fingerprint = await this._emsLicenseApi.AddFingerprintAsync(customerId.Value, entitlementId, LeaseHandler.FingerprintFriendlyName, fingerprintTxt);
      }
      else
      {
        LicenseLogger.LicenseLog.Information(
          "Fingerprint found for customer {customerId} and entitlement {entitlementId}", customerId, entitlementId);
      }

      // If no fingerprint was found or added, an empty friendly name is passed to every product
      // call below.
      string fingerprintFriendlyName = fingerprint?.FriendlyName ?? string.Empty;
      var productsTotalCount = productKeys.Length;

      var semaphore = new SemaphoreSlim(LeaseHandler.MaxFingerprintingConcurrency);
      var tasks = new List<Task>();

      foreach (var indexedProductKey in productKeys.Select((productKey, index) => new { ProductKey = productKey, Index = index }))
      {
        // At most MaxFingerprintingConcurrency (20) product keys are processed at once. The wait
        // happens before Task.Run, so the loop itself blocks until a slot frees up. Each task
        // releases its slot in finally, even if it throws.
        await semaphore.WaitAsync();
        var productKey = indexedProductKey.ProductKey;
        var productIndex = indexedProductKey.Index;

        tasks.Add(Task.Run(async () =>
        {
          try
          {
            // Example: the third of five keys gets the prefix "[3/5 - Product key '<guid>'] ". The
            // index is 0-based, hence + 1.
            var logPrefix = $"[{productIndex + 1}/{productsTotalCount} - Product key '{productKey}'] ";

            LicenseLogger.LicenseLog.Debug(
              "{logPrefix}Associating fingerprint with product key {productKey}",
              logPrefix, productKey);

            LicenseLogger.LicenseLog.Debug(
              "{logPrefix}Checking if fingerprint {fingerprintFriendlyName} is registered to product key {productKey}",
              logPrefix, fingerprintFriendlyName, productKey);

            var (isRegistered, registeredQuantity) = await this._emsLicenseApi.IsFingerprintRegisteredToProduct(productKey, fingerprintFriendlyName, logPrefix);

            if (isRegistered)
            {
              // An existing registration is removed first, so the association below always starts
              // from a quantity of 1, whatever quantity was registered before.
              await this.ResetExistingAssociation(productKey, fingerprintFriendlyName, logPrefix, registeredQuantity);
            }
            else
            {
              LicenseLogger.LicenseLog.Debug(
                "{logPrefix}Fingerprint {fingerprintFriendlyName} is not registered to product key {productKey}. Associating fingerprint with product key",
                logPrefix, fingerprintFriendlyName, productKey);
            }

            // Associate fingerprint with product key. Always associate with exactly 1 licence, regardless of what is inside the product key.
            await this._emsLicenseApi.AssociateFingerprintWithProductKey(productKey, fingerprintFriendlyName, logPrefix, 1);

            LicenseLogger.LicenseLog.Information(
              "{logPrefix}Fingerprint {fingerprintFriendlyName} association with product key {productKey} is ready for synchronization",
              logPrefix, fingerprintFriendlyName, productKey);
          }
          finally
          {
            semaphore.Release();
          }
        }));
      }

      await Task.WhenAll(tasks);

      return true;
    }

    private async Task ResetExistingAssociation(Guid productKey, string fingerprintFriendlyName, string logPrefix, int registeredQuantity)
    {
      LicenseLogger.LicenseLog.Information(
        "{logPrefix}Fingerprint {fingerprintFriendlyName} is already registered to product key {productKey} with quantity {registeredQuantity}. Resetting the association before synchronization",
        logPrefix, fingerprintFriendlyName, productKey, registeredQuantity);

      await this._emsLicenseApi.DisassociateFingerprintWithProductKey(productKey, fingerprintFriendlyName, logPrefix);
      // The check after disassociation must show no registration. Otherwise the task throws, and
      // Task.WhenAll below rethrows it to the caller.
      var (stillRegistered, _) = await this._emsLicenseApi.IsFingerprintRegisteredToProduct(productKey, fingerprintFriendlyName, logPrefix);

      if (stillRegistered)
      {
        throw new InvalidOperationException($"Fingerprint '{fingerprintFriendlyName}' is still registered to product key '{productKey}' after disassociation");
      }

      LicenseLogger.LicenseLog.Information(
        "{logPrefix}Fingerprint {fingerprintFriendlyName} disassociation from product key {productKey} confirmed; restoring the association",
        logPrefix, fingerprintFriendlyName, productKey);
    }

    /// <summary>
    /// Cancels all the licenses for the provided entitlement ID.
    /// </summary>
    /// <param name="entitlementId">Entitlement ID that needs to be cancelled</param>
    /// <returns>Awaitable Task</returns>
    public async Task Cancel(string entitlementId)
    {
      LicenseLogger.LicenseLog.Information(
        "Cancelling entitlement {entitlementId}", entitlementId);

      Entitlement? entitlement = await this._emsLicenseApi.GetEntitlement(entitlementId);

      if (entitlement == null)
      {
        this.licenseService.LicenseConfiguration?.RemoveEntitlementId(entitlementId);

        LicenseLogger.LicenseLog.Warning(
          "Entitlement {entitlementId} not found. Removed from configuration. Cannot cancel.", entitlementId);

        return;
      }

      await this.CancelWithLeaseSynchronization(
        entitlementId,
        entitlement.Customer?.Identifier,
        entitlement.ProductKeys?.ProductKey?.Select(productKey => productKey.PkId).ToArray() ?? []);
    }

    /// <summary>
    /// Cancels the provided subset of product keys for the provided entitlement ID.
    /// </summary>
    /// <param name="entitlementId">Entitlement ID that the product keys belong to</param>
    /// <param name="productKeys">Product keys that the licences should be removed from</param>
    /// <returns>Awaitable Task</returns>
    public async Task Cancel(string entitlementId, Guid[] productKeys)
    {
      LicenseLogger.LicenseLog.Information(
        "Cancelling {productKeyCount} product key(s) from entitlement {entitlementId}", productKeys.Length, entitlementId);

      Entitlement? entitlement = await this._emsLicenseApi.GetEntitlement(entitlementId);

      if (entitlement == null)
      {
        // Unlike the other overloads, a missing entitlement throws here instead of being removed
        // from configuration, so a partial return is never silently skipped.
        throw new InvalidOperationException($"Entitlement '{entitlementId}' was not found. Cannot cancel selected products.");
      }

      // Validation runs before any configuration change or disassociation. If any key is foreign,
      // nothing is returned.
      ValidateProductKeysBelongToEntitlement(
        entitlementId,
        productKeys,
        entitlement.ProductKeys?.ProductKey?.Select(productKey => productKey.PkId) ?? Array.Empty<Guid>());

      await this.CancelWithLeaseSynchronization(
        entitlementId,
        entitlement.Customer?.Identifier,
        productKeys);
    }

    internal static void ValidateProductKeysBelongToEntitlement(
      string entitlementId,
      IEnumerable<Guid> requestedProductKeys,
      IEnumerable<Guid> entitlementProductKeys)
    {
      HashSet<Guid> entitlementProductKeySet = entitlementProductKeys.ToHashSet();
      // Duplicates in the request are reported only once. An empty request always passes.
      Guid[] invalidProductKeys = requestedProductKeys
        .Where(productKey => !entitlementProductKeySet.Contains(productKey))
        .Distinct()
        .ToArray();

      if (invalidProductKeys.Length is 0)
      {
        return;
      }

      throw new InvalidOperationException(
        $"Product key(s) '{string.Join(", ", invalidProductKeys)}' do not belong to entitlement '{entitlementId}'. No licences were returned.");
    }

    private async Task CancelWithLeaseSynchronization(
      string entitlementId,
      Guid? customerId,
      Guid[] productKeys)
    {
      // ConfigureLicensing runs in finally, so normal licensing configuration is restored even if
      // setup or the return fails.
      try
      {
        this.ConfigureCancellation(entitlementId, customerId);
        await this.Cancel(productKeys, entitlementId);
      }
      finally
      {
        this.licenseService.ConfigureLicensing();
      }
    }

    private void ConfigureCancellation(string entitlementId, Guid? customerId)
    {
      // A missing customer ID throws before anything is stored. The finally in
      // CancelWithLeaseSynchronization still reconfigures licensing.
      if (!customerId.HasValue)
      {
        throw new InvalidOperationException($"Customer ID was not found for entitlement '{entitlementId}'. Cannot cancel.");
      }

      LicenseLogger.LicenseLog.Information(
        "[Lease Return] Configuring synchronization for entitlement {entitlementId}, customer {customerId}, fingerprint {fingerprint}",
        entitlementId,
        customerId,
        LeaseHandler.FingerprintFriendlyName);

      ScpConfigFileUtils.StoreFingerprintFriendlyName(LeaseHandler.FingerprintFriendlyName);
      ScpConfigFileUtils.StoreCustomerId(customerId.Value);
      // The flag is forced on only while configuring for lease synchronisation, then restored in
      // finally, so the caller's setting survives even if configuration throws.
      bool previousSynchronizeLicences = this.licenseService.DoSynchronizeLicences;

      try
      {
        this.licenseService.DoSynchronizeLicences = true;
        this.licenseService.ConfigureLicensingForLeaseSynchronization();
      }
      finally
      {
        this.licenseService.DoSynchronizeLicences = previousSynchronizeLicences;
      }
    }

    /// <summary>
    /// Cancels the provided product keys.
    /// </summary>
    /// <param name="productKeys">Product keys that the licences should be removed from</param>
    /// <returns>Awaitable Task</returns>
    public Task Cancel(Guid[] productKeys)
    {
      // Without an entitlement, the retry loop uses full synchronisation instead of removal-scoped
      // synchronisation.
      return this.Cancel(productKeys, expectedEntitlementId: null);
    }

    private async Task Cancel(Guid[] productKeys, string? expectedEntitlementId)
    {
      var productKeysText = string.Join(", ", productKeys);
      LicenseLogger.LicenseLog.Information(
        "[Lease Return] Cancelling {productKeyCount} product key(s) for fingerprint {fingerprint}: {productKeys}",
        productKeys.Length,
        LeaseHandler.FingerprintFriendlyName,
        productKeysText);

      var stopwatch = Stopwatch.StartNew();

      // Dissociate fingerprint with product keys. This action must be done in the level of the product key. So no need to find Entitlement ID here.
      // Iterate all product keys and dissociate fingerprint.
      await productKeys.ForEachAsync(async (productKey, _) =>
      {
        LicenseLogger.LicenseLog.Information(
          "[Lease Return] Disassociating fingerprint {fingerprint} from product key {productKey}",
          LeaseHandler.FingerprintFriendlyName,
          productKey);

        await this._emsLicenseApi.DisassociateFingerprintWithProductKey(productKey, LeaseHandler.FingerprintFriendlyName, "");

        LicenseLogger.LicenseLog.Information(
          "[Lease Return] Disassociation request completed for product key {productKey}", productKey);
      }, LeaseHandler.MaxFingerprintingConcurrency).ConfigureAwait(false);

      stopwatch.Stop();
      LicenseLogger.LicenseLog.Debug($"Elapsed time for product key fingerprint removal: {stopwatch.Elapsed.Hours:00}:{stopwatch.Elapsed.Minutes:00}:{stopwatch.Elapsed.Seconds:00}.{stopwatch.Elapsed.Milliseconds:000}");

      // EMS can accept disassociation requests before the registration is actually gone. Poll briefly so release/logout flows
      // do not continue before the customer health check can observe disassociation.
      const int maxRetries = 5;
      const int delayMs = 5000;
      // The loop runs maxRetries + 1 times (retry 0 to 5), so up to six synchronisations and up to
      // five 5000 ms waits, which is about 25 seconds of delay, before the warning below is
      // logged. The last pass also waits before leaving the loop.
      for (int retry = 0; retry <= maxRetries; retry++)
      {
        LicenseLogger.LicenseLog.Information(
          "[Lease Return] Starting synchronization attempt {attempt}/{maxAttempts}; expected entitlement={expectedEntitlementId}",
          retry + 1,
          maxRetries + 1,
          expectedEntitlementId);

        // A null or empty entitlement ID means the caller gave only product keys, so a full
        // synchronisation is used. Otherwise the removal sync is scoped to that entitlement.
        if (string.IsNullOrEmpty(expectedEntitlementId))
        {
          await this.licenseService.SynchronizeLicensesAsync();
        }
        else
        {
          await this.licenseService.SynchronizeLicensesForRemovalAsync(expectedEntitlementId);
        }

        LicenseLogger.LicenseLog.Information(
          "[Lease Return] Synchronization attempt {attempt} completed; verifying EMS registration state", retry + 1);

        // Each attempt re-checks every product key, including ones already confirmed released, and
        // stops at the first key still registered.
        if (await this.AreAllFingerprintsDisassociated(productKeys))
        {
          LicenseLogger.LicenseLog.Information("All fingerprints confirmed disassociated after {retry} sync(s)", retry + 1);
          return;
        }

        LicenseLogger.LicenseLog.Information(
          "Fingerprints still registered. Waiting {delay}ms before retry {retry}/{maxRetries}",
          delayMs, retry + 1, maxRetries);
        await Task.Delay(delayMs);
      }

      // If we get here, synchronization potentially failed to remove/disassociate fingerprints. If this message is seen, something is wrong and shoud be investigated (EMS, Internet connection, etc.).
      LicenseLogger.LicenseLog.Warning("Lease revocation retries exhausted. Some fingerprints may still be registered");
    }

    /// <summary>
    /// An empty key array returns true at once, so the loop below ends after a single
    /// synchronisation.
    /// </summary>
    private async Task<bool> AreAllFingerprintsDisassociated(Guid[] productKeys)
    {
      foreach (Guid productKey in productKeys)
      {
        try
        {
          var (isRegistered, _) = await this._emsLicenseApi.IsFingerprintRegisteredToProduct(productKey, LeaseHandler.FingerprintFriendlyName, "");
          if (isRegistered)
          {
            LicenseLogger.LicenseLog.Debug(
              "Fingerprint still registered to product key {productKey}", productKey);
            return false;
          }
        }
        catch (Exception ex)
        {
          // If we can't check, assume it's still registered
          LicenseLogger.LicenseLog.Warning(
            ex, "Failed to check fingerprint registration for product key {productKey}. Assuming still registered", productKey);
          return false;
        }
      }

      return true;
    }
  }
}
