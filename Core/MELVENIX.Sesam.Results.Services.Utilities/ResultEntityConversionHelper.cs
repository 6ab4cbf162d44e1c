/*
 * Maps results to and from table entities: the row key joins ResultSetId and EntityId with '|',
 * and the result's serialized properties become entity columns. Reading reverses this by
 * rebuilding the ids from the row key, requiring a double Value column, and copying every other
 * non-system column into MetaData.
 */
using System;
using System.Linq;
using Azure.Data.Tables;
using MELVENIX.Sesam.Results.Services.Interfaces;

namespace MELVENIX.Sesam.Results.Services.Utilities;

internal static class ResultEntityConversionHelper
{
    internal static TableEntity ConvertToTableEntity(Result result, string partitionKey)
    {
        var rowKey = CreateRowKey(result);
        var tableEntity = new TableEntity(partitionKey, rowKey);
        foreach (var kvp in result.SerializeProperties())
        {
            tableEntity.Add(kvp.Key, kvp.Value);
        }

        return tableEntity;
    }

    internal static Result ConvertToResult(TableEntity tableEntity)
    {
        var (resultSetIdFromRow, entityIdFromRow) = ParseRowKey(tableEntity.RowKey);
        var resultSetId = Guid.Parse(resultSetIdFromRow);

        double value;
        // A missing Value, or one stored as any type other than double, throws ArgumentException.
        if (tableEntity.TryGetValue("Value", out var valueObj) && valueObj is double)
        {
            value = (double)valueObj;
        }
        else
        {
            throw new ArgumentException("The entity does not contain a valid 'Value'.");
        }

        var result = new Result(resultSetId, entityIdFromRow, value);

        // System fields, Value and the id columns are excluded, so MetaData receives only the
        // remaining columns.
        var additionalProperties = tableEntity.Keys.Except(IgnoredProperties);

        foreach (var additionalProperty in additionalProperties)
        {
            result.MetaData.Add(additionalProperty, tableEntity[additionalProperty]);
        }

        return result;
    }

    private static string CreateRowKey(Result result)
    {
        return result.ResultSetId + "|" + result.EntityId;
    }

    private static (string, string) ParseRowKey(string rowKey)
    {
        // Splitting at the first '|' only keeps any '|' inside the entity id; for example
        // "<guid>|a|b" gives ("<guid>", "a|b").
        var split = rowKey.Split('|', 2);
        return (split[0], split[1]);
    }

    private static readonly string[] IgnoredProperties = {"odata.etag", "PartitionKey", "RowKey", "Timestamp", "Value", "ResultSetId", "EntityId"};
}
