/*
 * Validates admin requests for one relational database and forwards them to an injected relational
 * wire port, returning the port's result once the inputs pass. The constructor accepts only a
 * connection whose scheme is exactly nexus+relational and whose database is non-blank, stored
 * trimmed as the target of every call. Required schema, table and key arguments are checked in
 * order and trimmed before forwarding. Paging and the optional filter are normalized through
 * NexusViewGuard.
 */
using System;
using System.Collections.Generic;
using Lorrovex.Nexus.Abstractions;
using Lorrovex.Nexus.Domain;
using Robotico.Result;

namespace Lorrovex.Nexus.Client.View;

/// <summary>Relational-shaped admin surface over the relational engine wire.</summary>
public sealed class NexusRelationalViewBackend : INexusRelationalViewBackend
{
    /// <summary>
    /// Port for all reads and writes; IsStarted and WireEngineVersion read through it on each
    /// access.
    /// </summary>
    private readonly IRelationalEngineWirePort _port;

    public NexusRelationalViewBackend(
        IRelationalEngineWirePort port,
        NexusConnectionUri.Parsed connection)
    {
        ArgumentNullException.ThrowIfNull(port);
        ArgumentNullException.ThrowIfNull(connection);
        // Ordinal match, so case variants of the scheme are refused; throwing here covers callers
        // that build the backend without the factory.
        if (!string.Equals(connection.Scheme, "nexus+relational", StringComparison.Ordinal))
            throw new ArgumentException(
                "connection scheme must be nexus+relational.",
                nameof(connection));
        if (string.IsNullOrWhiteSpace(connection.Database))
            throw new ArgumentException("connection database is required.", nameof(connection));

        _port = port;
        Connection = connection;
        DatabaseName = connection.Database.Trim();
    }

    public string DatabaseName { get; }

    public NexusConnectionUri.Parsed Connection { get; }

    public bool IsStarted => _port.IsStarted;

    public string WireEngineVersion => _port.WireEngineVersion;

    public Result<RelationalDatabaseSchemasSnapshot> ListSchemas()
        => _port.GetDatabaseSchemas(DatabaseName);

    public Result<RelationalTableRowsSnapshot> ListRows(
        string schemaName,
        string tableName,
        int skip,
        int limit,
        string? filter)
    {
        // Schema, then table are checked; the first blank one is returned and the port is not
        // called.
        if (NexusViewGuard.RequireToken(schemaName, "schema name").IsError(out var schemaErr))
            return NexusResult.Fail<RelationalTableRowsSnapshot>(schemaErr!);
        if (NexusViewGuard.RequireToken(tableName, "table name").IsError(out var tableErr))
            return NexusResult.Fail<RelationalTableRowsSnapshot>(tableErr!);
        // Skip and limit pass through AdminListRequest.Normalize before reaching the port, and a
        // blank filter becomes null.
        var page = NexusViewGuard.Page(skip, limit);
        return _port.GetTableRows(
            DatabaseName,
            schemaName.Trim(),
            tableName.Trim(),
            page.Skip,
            page.Limit,
            NexusViewGuard.NormalizeOptional(filter));
    }

    public Result<RelationalTableRowMetadata> GetRowByPrimaryKey(
        string schemaName,
        string tableName,
        string primaryKey)
    {
        if (NexusViewGuard.RequireToken(schemaName, "schema name").IsError(out var schemaErr))
            return NexusResult.Fail<RelationalTableRowMetadata>(schemaErr!);
        if (NexusViewGuard.RequireToken(tableName, "table name").IsError(out var tableErr))
            return NexusResult.Fail<RelationalTableRowMetadata>(tableErr!);
        // The key is handled as text and trimmed, so " 42 " is looked up as "42".
        if (NexusViewGuard.RequireToken(primaryKey, "primary key").IsError(out var keyErr))
            return NexusResult.Fail<RelationalTableRowMetadata>(keyErr!);
        return _port.GetTableRowByPrimaryKey(
            DatabaseName,
            schemaName.Trim(),
            tableName.Trim(),
            primaryKey.Trim());
    }

    public Result<int> InsertUtf8StringRows(
        string logicalTypeName,
        IReadOnlyList<IReadOnlyList<string>> rows)
    {
        if (NexusViewGuard.RequireToken(logicalTypeName, "logical type name").IsError(out var err))
            return NexusResult.Fail<int>(err!);
        // Rows are only null-checked, so an empty list or blank cells still reach the port.
        if (rows is null)
            return NexusResult.Fail<int>(
                "NXS_VIEW_INVALID: rows are required",
                NexusViewErrors.Code);
        // The logical type name, not a schema and table pair, selects the target; row strings are
        // forwarded untrimmed.
        return _port.InsertUtf8StringRows(DatabaseName, logicalTypeName.Trim(), rows);
    }

    public Result DeleteRowByPrimaryKey(
        string schemaName,
        string tableName,
        string primaryKey)
    {
        if (NexusViewGuard.RequireToken(schemaName, "schema name").IsError(out var schemaErr))
            return NexusResult.Fail(schemaErr!);
        if (NexusViewGuard.RequireToken(tableName, "table name").IsError(out var tableErr))
            return NexusResult.Fail(tableErr!);
        if (NexusViewGuard.RequireToken(primaryKey, "primary key").IsError(out var keyErr))
            return NexusResult.Fail(keyErr!);
        return _port.DeleteTableRowByPrimaryKey(
            DatabaseName,
            schemaName.Trim(),
            tableName.Trim(),
            primaryKey.Trim());
    }
}
