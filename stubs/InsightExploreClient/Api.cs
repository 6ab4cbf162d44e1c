// Stand-in for the generated client of the results web API (SesamInsight.Explore.WebApi.Client), which no
// registry serves; written from 007's calls: the tables, containers, container files and models endpoints.
using SesamInsight.Explore.WebApi.Client.Client;
using SesamInsight.Explore.WebApi.Client.Model;

namespace SesamInsight.Explore.WebApi.Client.Api
{
    public interface ITablesApi
    {
        Task<TableEntity> CreateTableAsync(TableEntity table);
        Task<TableTokenEntity> GetWriteTokenAsync(Guid tableId);
        Task TableReadyAsync(Guid tableId);
    }

    /// <summary>Result tables of a container: create one, get a token to write it, mark it written.</summary>
    public class TablesApi(Configuration configuration) : ApiBase(configuration), ITablesApi
    {
        public Task<TableEntity> CreateTableAsync(TableEntity table) => SendAsync<TableEntity>(HttpMethod.Post, "tables", table);

        public Task<TableTokenEntity> GetWriteTokenAsync(Guid tableId) => SendAsync<TableTokenEntity>(HttpMethod.Get, $"tables/{tableId}/writetoken");

        public Task TableReadyAsync(Guid tableId) => SendAsync(HttpMethod.Post, $"tables/{tableId}/ready");
    }

    public class ContainersApi(Configuration configuration) : ApiBase(configuration)
    {
        public Task<PrivateFileTokenEntity> CreatePrivateContainerAsync(string workspaceName, int workspaceType) =>
            SendAsync<PrivateFileTokenEntity>(HttpMethod.Post, $"containers/private?workspaceName={Uri.EscapeDataString(workspaceName)}&workspaceType={workspaceType}");
    }

    public class ContainersFilesApi(Configuration configuration) : ApiBase(configuration)
    {
        public Task RefreshFileGroupAsync(Guid containerId, ContainerWorkspaceType workspaceType, List<string> fileNames) =>
            SendAsync(HttpMethod.Post, $"containers/{containerId}/files/{workspaceType}/refresh", fileNames);
    }

    public class ModelsApi(Configuration configuration) : ApiBase(configuration)
    {
        public Task GenerateModelAsync(Guid containerId) => SendAsync(HttpMethod.Post, $"models/{containerId}/generate");
    }
}
