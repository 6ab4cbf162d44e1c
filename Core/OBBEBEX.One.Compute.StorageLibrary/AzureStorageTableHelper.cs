using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Azure.Data.Tables;
using OBBEBEX.One.Compute.StorageLibrary.Table;

namespace OBBEBEX.One.Compute.StorageLibrary.Table
{
    /// <summary>
    /// A query on the entities of one table (an OData filter).
    /// </summary>
    public interface IDataTableQuery<T>
    {
        string Filter { get; }
    }
}

namespace OBBEBEX.One.Compute.StorageLibrary.Azure.Table
{
    /// <summary>
    /// Access to one Azure table given by its URI (with its SAS): the client and partition
    /// queries.
    /// </summary>
    public class AzureStorageTableHelper<T> where T : class, ITableEntity, new()
    {
        public AzureStorageTableHelper(Uri tableUri)
        {
            TableClient = new TableClient(tableUri);
        }

        public TableClient TableClient { get; }

        /// <summary>
        /// The query for all entities of the partition.
        /// </summary>
        public IDataTableQuery<T> GetPartition(string partitionKey)
        {
            return new PartitionQuery(TableClient.CreateQueryFilter<T>(e => e.PartitionKey == partitionKey));
        }

        public async Task<IEnumerable<T>> ExecuteQueryAsync(IDataTableQuery<T> query)
        {
            var entities = new List<T>();
            await foreach (var entity in TableClient.QueryAsync<T>(query.Filter))
                entities.Add(entity);
            return entities;
        }

        private class PartitionQuery : IDataTableQuery<T>
        {
            public PartitionQuery(string filter)
            {
                Filter = filter;
            }

            public string Filter { get; }
        }
    }
}
