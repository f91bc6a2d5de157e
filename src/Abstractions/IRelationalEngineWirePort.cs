/*
 * The operations a relational engine offers the admin backend: listing schemas with their tables,
 * paging a table's rows, reading and deleting one row by primary key, and inserting rows of
 * strings. An insert names its table by one logical type name and reports a count.
 */
using System.Collections.Generic;
using Robotico.Result;

namespace Lorrovex.Nexus.Abstractions;

/// <summary>The relational engine's wire, as the admin backend calls it; the database name comes first.</summary>
public interface IRelationalEngineWirePort
{
    bool IsStarted { get; }
    string WireEngineVersion { get; }

    Result<RelationalDatabaseSchemasSnapshot> GetDatabaseSchemas(string databaseName);

    Result<RelationalTableRowsSnapshot> GetTableRows(
        string databaseName,
        string schemaName,
        string tableName,
        int skip,
        int limit,
        string? filter);

    Result<RelationalTableRowMetadata> GetTableRowByPrimaryKey(
        string databaseName,
        string schemaName,
        string tableName,
        string primaryKey);

    Result<int> InsertUtf8StringRows(
        string databaseName,
        string logicalTypeName,
        IReadOnlyList<IReadOnlyList<string>> rows);

    Result DeleteTableRowByPrimaryKey(
        string databaseName,
        string schemaName,
        string tableName,
        string primaryKey);
}
