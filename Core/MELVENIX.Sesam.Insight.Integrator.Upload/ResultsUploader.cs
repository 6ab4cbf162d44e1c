using MELVENIX.Sesam.Insight.Integrator.Authentication;
using MELVENIX.Sesam.Results.Services;
using MELVENIX.Sesam.Results.Services.Interfaces;
using MELVENIX.Sesam.Results.Services.Partitioning;
using MELVENIX.Sesam.Wind.DamageResults;
using MELVENIX.Sesam.Wind.DamageResults.Accumulators;
using MELVENIX.Sesam.Wind.Logger;
using SesamInsight.Explore.WebApi.Client.Api;
using SesamInsight.Explore.WebApi.Client.Client;
using SesamInsight.Explore.WebApi.Client.Model;
using System.Reflection;

namespace MELVENIX.Sesam.Insight.Integrator.Upload;

/// <summary>
/// An API for uploading SESAM Wind ResultsSet data to SI Azure tables
/// </summary>
public class ResultsUploader : IClientAuthentication
{
    private ITablesApi? azureTablesApi;
    private readonly UlsAccumulator ulsAccumulator = new UlsAccumulator();
    private readonly FatigueDamageAccumulator fatigueDamageAccumulator = new FatigueDamageAccumulator();

    private readonly ISWiMLog log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);


    /// <summary>
    /// Fatigue Damage results to upload to SI Azure Tables.
    /// </summary>
    public List<FatDam>? FlsResults { get; private set; }
    /// <summary>
    /// Scope of Fatigue Damage results to upload to SI Azure Tables.
    /// </summary>
    public ResultExportScope ResultsScope { get; private set; }
    /// <summary>
    /// Ultimate Limit State results to upload to SI Azure Tables.
    /// </summary>
    public List<UlsResultsTableRow>? UlsResults { get; private set; }

    /// <summary>
    /// Returns true if the uploader is configured to load some results to Azure tables.
    /// </summary>
    public bool ShouldIngestToAzureTables => FlsResults?.Any() == true || UlsResults?.Any() == true;

    /// <summary>
    /// Adds FLS results to an internal collection, which will be uploaded to SI by calling <see cref="ResultsUploader.UploadDamageResults(Guid)"/>
    /// </summary>
    /// <param name="flsDamageResults"><see cref="FatDam"/></param>
    /// <param name="scope"><see cref="ResultExportScope"/></param>
    /// <returns>The same <see cref="ResultsUploader"/> instance</returns>
    public ResultsUploader AttachFlsResults(List<FatDam> flsDamageResults, ResultExportScope scope = ResultExportScope.AccumulatedOnly)
    {
        FlsResults = flsDamageResults;
        ResultsScope = scope;
        return this;
    }

    /// <summary>
    /// Adds Uls results to an internal collection, which will be uploaded to SI by calling <see cref="ResultsUploader.UploadDamageResults(Guid)"/>
    /// </summary>
    /// <param name="ulsDamageResults"><see cref="UlsResultsTableRow"/></param>
    /// <returns>The same <see cref="ResultsUploader"/> instance</returns>
    public ResultsUploader AttachUlsResults(List<UlsResultsTableRow> ulsDamageResults)
    {
        UlsResults = ulsDamageResults;
        return this;
    }

    /// <summary>
    /// Authenticates the <see cref="ResultsUploader"/> with a <see cref="Configuration"/> object which contains a
    /// Bearer token to identify SESAM WIND manager and the target SI environment.
    /// </summary>
    /// <param name="connectionConfig">The <see cref="Configuration"/></param>
    public void AuthenticateWith(Configuration connectionConfig)
    {
        azureTablesApi = new TablesApi(connectionConfig);
    }

    /// <summary>
    /// Uploads the results that are attached to the <see cref="ResultsUploader"/> instance to Azure tables through SI.
    /// </summary>
    /// <param name="containerId">The SI Container Id of the any (or both) results we are going to upload</param>
    /// <returns></returns>
    public async Task UploadDamageResults(Guid containerId)
    {
        // Each result kind is ingested only if it has been attached and is non-empty, and each
        // gets its own pair of tables.
        if (FlsResults?.Any() is true)
        {
            var flsTableUris = await GetIngestTableUrisAsync(containerId);
            await IngestLocalResultsAsync(flsTableUris, FlsResults, ResultsScope);
        }

        if (UlsResults?.Any() is true)
        {
            var ulsTableUris = await GetIngestTableUrisAsync(containerId, true);
            await IngestLocalResultsAsync(ulsTableUris, UlsResults);
        }
    }

    /// <summary>
    /// Exceptions are logged and rethrown unchanged so callers still see the failure.
    /// </summary>
    private async Task IngestLocalResultsAsync(UploadTablesData tablesInfo, IEnumerable<FatDam> fatDamResults, ResultExportScope resultsScope = ResultExportScope.AccumulatedOnly)
    {
        try
        {
            // The accumulator groups fatigue results by beam and load case according to the chosen
            // scope before upload.
            var resultData = fatigueDamageAccumulator.GetHotSpotIdByBeamIdAndResultsByLoadcase(fatDamResults, resultsScope);

            await UploadResults(tablesInfo, resultData);
        }
        catch (Exception ex)
        {
            log.Error(ex);
            throw;
        }
    }

    /// <summary>
    /// Overload for ULS results; it passes true so table names are logged under the ULS prefixes.
    /// </summary>
    private async Task IngestLocalResultsAsync(UploadTablesData tablesInfo, IEnumerable<UlsResultsTableRow> ulsResults)
    {
        try
        {
            var resultData = ulsAccumulator.PrepareAccumulatedData(ulsResults);

            await UploadResults(tablesInfo, resultData, true);
        }
        catch (Exception ex)
        {
            log.Error(ex);
            throw;
        }
    }

    private async Task UploadResults(UploadTablesData tablesInfo, ResultsData resultData, bool uls = false)
    {
        try
        {
            // Member rows are partitioned through the hot-spot lookup in Item1, so every hot-spot
            // id in the results must be present there or the lookup throws.
            var resultStorage = new ResultSetIngestorComposition(
                tablesInfo.MembersTable.Uri,
                tablesInfo.ResultSetTable.Uri,
                new MemberPartitionFunction((hotSpotId) => resultData.Results.Item1[hotSpotId]),
                new ResultSetPartitionFunction());

            // Results are flattened across all load cases into one sequence for ingestion.
            IEnumerable<Result> results = resultData.Results.Item2.SelectMany(rbl => rbl.Value);
            
            await resultStorage.IngestResults(results);
            // Flush must finish before the tables are marked ready, otherwise buffered rows could
            // be missing when the service reads them.
            await resultStorage.Flush();
            await azureTablesApi.TableReadyAsync(tablesInfo.MembersTable.Id);
            await azureTablesApi.TableReadyAsync(tablesInfo.ResultSetTable.Id);

           LogTableNames(tablesInfo.ResultSetTable.Uri.ToString(), tablesInfo.MembersTable.Uri.ToString(), uls);
        }
        catch (Exception ex)
        {
            log.Error(ex);
            throw;
        }
    }

    private void LogTableNames(string resultSetsTableUri, string structuralPartitionsTableUri, bool uls = false)
    {
        string resultSetString;
        string structuralString;
        if (uls)
        {
            // Only the first five characters of the table type are searched for, for example
            // "FLSRe" or "FLSMe".
            resultSetString = "ULSResultSets"[..5];
            structuralString = "ULSMembers"[..5];
        }
        else
        {
            resultSetString = "FLSResultSets"[..5];
            structuralString = "FLSMembers"[..5];
        }
        // The length is 32 hex digits of an "N" format Guid plus the 5-character prefix, giving 37
        // characters to cut from the URI.
        var resultSetGuidLength = Guid.NewGuid().ToString("N").Length + resultSetString.Length;

        // IndexOf returns -1 when the prefix is absent, and Substring then throws; the null
        // coalesce never applies because Substring does not return null.
        log.Info(resultSetsTableUri.Substring(resultSetsTableUri.IndexOf(resultSetString), resultSetGuidLength) ?? "");
        log.Info(structuralPartitionsTableUri.Substring(structuralPartitionsTableUri.IndexOf(structuralString), resultSetGuidLength) ?? "");
    }

    private async Task<UploadTablesData> GetIngestTableUrisAsync(Guid containerId, bool uls = false)
    {
        // One job id is shared by both tables of a pair, so the result-set and member tables
        // created here carry the same id.
        var dataSourceJobId = $"SesamWindManagerJob_{Guid.NewGuid()}";
        if (uls is false)
        {
            var resultTable = await GetIngestTableUriAsync(containerId, "FLSResultSets", dataSourceJobId, azureTablesApi);
            var structTable = await GetIngestTableUriAsync(containerId, "FLSMembers", dataSourceJobId, azureTablesApi);
            return new UploadTablesData(resultTable, structTable);
        }
        else
        {
            var resultTable = await GetIngestTableUriAsync(containerId, "ULSResultSets", dataSourceJobId, azureTablesApi);
            var structTable = await GetIngestTableUriAsync(containerId, "ULSMembers", dataSourceJobId, azureTablesApi);
            return new UploadTablesData(resultTable, structTable);
        }
    }

    private static async Task<TableData> GetIngestTableUriAsync(Guid containerId, string tableType, string dataSourceJobId, ITablesApi sesamInsightTablesApi)
    {
        // An empty Guid is sent as the table id, and the id returned by the service is the one
        // used afterwards.
        var createTableRequest = new TableEntity(Guid.Empty, containerId, tableType, "OneCompute", dataSourceJobId);
        createTableRequest = await sesamInsightTablesApi.CreateTableAsync(createTableRequest);

        // The write token is requested for the id returned by the service, and its URI is what the
        // ingestor writes to.
        var tableWriteToken = await sesamInsightTablesApi.GetWriteTokenAsync(createTableRequest.TableId);

        return new TableData(createTableRequest.TableId, new Uri(tableWriteToken.Uri));
    }
}
/// <summary>
/// Positional order matters: the result-set table comes first and the member table second.
/// </summary>
public record UploadTablesData(TableData ResultSetTable, TableData MembersTable);
public record TableData(Guid Id, Uri Uri);
