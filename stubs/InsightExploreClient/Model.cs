// Stand-in for the generated client of the results web API (SesamInsight.Explore.WebApi.Client), which no
// registry serves; written from 007's calls: the bodies the endpoints take and return, as JSON.
namespace SesamInsight.Explore.WebApi.Client.Model
{
    /// <summary>A result table of a container; the service answers a create with the id it gave the table.</summary>
    public record TableEntity(Guid TableId, Guid ContainerId, string TableType, string DataSource, string DataSourceJobId);

    /// <summary>The address, with its access token, to write a table.</summary>
    public record TableTokenEntity(string Uri);

    /// <summary>A private container for uploads and the address to write it.</summary>
    public record PrivateFileTokenEntity(Guid PrivateContainerId, string AccessUrl);

    /// <summary>The predefined analysis workspaces results are uploaded to.</summary>
    public enum WorkspaceType
    {
        FatigueHotSpotStress,
        MaximumUtilization,
    }

    /// <summary>The file group of a container an uploaded file belongs to (callers name no member).</summary>
    public enum ContainerWorkspaceType
    {
    }
}
