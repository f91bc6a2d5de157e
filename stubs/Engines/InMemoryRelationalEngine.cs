// In-memory stand-in for the relational engine server, which these machines do not have:
// tables of string rows keyed by their first value, in BCL collections, no SQL.
using System;
using System.Collections.Generic;
using System.Linq;
using Lorrovex.Nexus.Abstractions;
using Robotico.Result;

namespace Lorrovex.Nexus.Engines;

public sealed class InMemoryRelationalEngine : IRelationalEngineWirePort
{
    public const string Code = "NXS_REL_ENGINE";

    private readonly Dictionary<(string Database, string Schema, string Table), SortedDictionary<string, string[]>>
        _tables = [];

    public bool IsStarted { get; private set; }

    public string WireEngineVersion => "in-memory relational stand-in 1.0";

    public void Start() => IsStarted = true;

    public Result<RelationalDatabaseSchemasSnapshot> GetDatabaseSchemas(string databaseName)
    {
        var schemas = _tables.Keys
            .Where(k => k.Database == databaseName)
            .GroupBy(k => k.Schema)
            .OrderBy(g => g.Key, StringComparer.Ordinal)
            .Select(g => new RelationalSchemaInfo(
                g.Key,
                g.Select(k => k.Table).Order(StringComparer.Ordinal).ToList()))
            .ToList();
        return Result.Success(new RelationalDatabaseSchemasSnapshot(databaseName, schemas));
    }

    public Result<RelationalTableRowsSnapshot> GetTableRows(
        string databaseName,
        string schemaName,
        string tableName,
        int skip,
        int limit,
        string? filter)
    {
        if (!_tables.TryGetValue((databaseName, schemaName, tableName), out var table))
            return NexusResult.Fail<RelationalTableRowsSnapshot>(Missing(schemaName, tableName), Code);
        var matches = table
            .Where(r => filter is null
                || r.Value.Any(v => v.Contains(filter, StringComparison.OrdinalIgnoreCase)))
            .ToList();
        var page = matches.Skip(skip).Take(limit)
            .Select(r => new RelationalTableRowMetadata(schemaName, tableName, r.Key, r.Value))
            .ToList();
        return Result.Success(
            new RelationalTableRowsSnapshot(schemaName, tableName, skip, limit, matches.Count, page));
    }

    public Result<RelationalTableRowMetadata> GetTableRowByPrimaryKey(
        string databaseName,
        string schemaName,
        string tableName,
        string primaryKey)
    {
        if (!_tables.TryGetValue((databaseName, schemaName, tableName), out var table))
            return NexusResult.Fail<RelationalTableRowMetadata>(Missing(schemaName, tableName), Code);
        return table.TryGetValue(primaryKey, out var row)
            ? Result.Success(new RelationalTableRowMetadata(schemaName, tableName, primaryKey, row))
            : NexusResult.Fail<RelationalTableRowMetadata>(NoRow(primaryKey), Code);
    }

    /// <summary>
    /// The logical type name is schema.table; each row's first value is its primary key. One bad row
    /// fails the whole batch and inserts nothing.
    /// </summary>
    public Result<int> InsertUtf8StringRows(
        string databaseName,
        string logicalTypeName,
        IReadOnlyList<IReadOnlyList<string>> rows)
    {
        var dot = logicalTypeName.IndexOf('.');
        if (dot <= 0 || dot == logicalTypeName.Length - 1)
            return NexusResult.Fail<int>(
                $"NXS_REL_ENGINE_TYPE: '{logicalTypeName}' is not schema.table",
                Code);
        var key = (databaseName, logicalTypeName[..dot], logicalTypeName[(dot + 1)..]);
        var table = _tables.GetValueOrDefault(key);
        var batch = new HashSet<string>(StringComparer.Ordinal);
        foreach (var row in rows)
        {
            if (row is not { Count: > 0 } || string.IsNullOrWhiteSpace(row[0]))
                return NexusResult.Fail<int>("NXS_REL_ENGINE_KEY: every row needs a primary key first", Code);
            if (table?.ContainsKey(row[0]) == true || !batch.Add(row[0]))
                return NexusResult.Fail<int>($"NXS_REL_ENGINE_DUPLICATE: key '{row[0]}' is already there", Code);
        }
        if (rows.Count == 0)
            return Result.Success(0);
        table ??= _tables[key] = new SortedDictionary<string, string[]>(StringComparer.Ordinal);
        foreach (var row in rows)
            table[row[0]] = row.ToArray();
        return Result.Success(rows.Count);
    }

    public Result DeleteTableRowByPrimaryKey(
        string databaseName,
        string schemaName,
        string tableName,
        string primaryKey)
    {
        if (!_tables.TryGetValue((databaseName, schemaName, tableName), out var table))
            return NexusResult.Fail(Missing(schemaName, tableName), Code);
        return table.Remove(primaryKey) ? Result.Success() : NexusResult.Fail(NoRow(primaryKey), Code);
    }

    private static string Missing(string schemaName, string tableName)
        => $"NXS_REL_ENGINE_NO_TABLE: table '{schemaName}.{tableName}' does not exist";

    private static string NoRow(string primaryKey)
        => $"NXS_REL_ENGINE_NO_ROW: no row with key '{primaryKey}'";
}
