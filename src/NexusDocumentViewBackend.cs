/*
 * Validates admin requests for one document database and forwards them to an injected document
 * wire port, returning the port's result once the inputs pass. The constructor fixes the target
 * from a connection whose scheme must be exactly nexus+document, so every call goes to that
 * trimmed database name. Each method first rejects blank required names through NexusViewGuard, in
 * argument order. It then trims those names, normalizes paging through Page and turns blank
 * optional strings into null before calling the port. Started state and engine version are read
 * live from the port.
 */
using System;
using System.Collections.Generic;
using Lorrovex.Nexus.Abstractions;
using Lorrovex.Nexus.Domain;
using Robotico.Result;
using Robotico.Result.Errors;

namespace Lorrovex.Nexus.Client.View;

/// <summary>
/// Document-native admin surface: live reads and mutations
/// through the document wire.
/// </summary>
public sealed class NexusDocumentViewBackend : INexusDocumentViewBackend
{
    /// <summary>
    /// The port every call forwards to; IsStarted and WireEngineVersion read through it on each
    /// access rather than being cached.
    /// </summary>
    private readonly IDocumentEngineWirePort _port;

    public NexusDocumentViewBackend(
        IDocumentEngineWirePort port,
        NexusConnectionUri.Parsed connection)
    {
        ArgumentNullException.ThrowIfNull(port);
        ArgumentNullException.ThrowIfNull(connection);
        // Ordinal comparison, so a scheme differing only in case, such as Nexus+Document, is
        // rejected. These throws guard direct construction, while the factory reports the same
        // cases as failed results before getting here.
        if (!string.Equals(connection.Scheme, "nexus+document", StringComparison.Ordinal))
            throw new ArgumentException(
                "connection scheme must be nexus+document.",
                nameof(connection));
        if (string.IsNullOrWhiteSpace(connection.Database))
            throw new ArgumentException("connection database is required.", nameof(connection));

        _port = port;
        Connection = connection;
        // Stored trimmed, so a database of " shop " is sent to the port as "shop"; Connection
        // keeps the parsed value as given.
        DatabaseName = connection.Database.Trim();
    }

    public string DatabaseName { get; }

    public NexusConnectionUri.Parsed Connection { get; }

    public bool IsStarted => _port.IsStarted;

    public string WireEngineVersion => _port.WireEngineVersion;

    /// <summary>Every collection registered on the database.</summary>
    public Result<DocumentDatabaseCollectionsSnapshot> ListCollections()
        => _port.GetDatabaseCollections(DatabaseName);

    /// <summary>Admin pagination: there is no unpaged document enumeration.</summary>
    public Result<DocumentCollectionDocumentsSnapshot> ListDocuments(
        string collectionName,
        int skip,
        int limit,
        string? filter)
    {
        // Only the collection name is required; a blank filter is not an error and is sent as
        // null.
        if (NexusViewGuard.RequireToken(collectionName, "collection name").IsError(out var err))
            return NexusResult.Fail<DocumentCollectionDocumentsSnapshot>(err!);
        // Skip and limit go through AdminListRequest.Normalize rather than straight to the port.
        var page = NexusViewGuard.Page(skip, limit);
        return _port.GetCollectionDocuments(
            DatabaseName,
            collectionName.Trim(),
            page.Skip,
            page.Limit,
            NexusViewGuard.NormalizeOptional(filter));
    }

    /// <summary>Read-only secondary-index query.</summary>
    public Result<DocumentCollectionDocumentsSnapshot> QueryDocuments(
        string collectionName,
        int skip,
        int limit,
        string? filter,
        string indexFieldName,
        string indexValue)
    {
        if (NexusViewGuard.RequireToken(collectionName, "collection name").IsError(out var nameErr))
            return NexusResult.Fail<DocumentCollectionDocumentsSnapshot>(nameErr!);
        var page = NexusViewGuard.Page(skip, limit);
        // Index field name and value are treated as optional, so blank ones reach the port as null
        // instead of failing here.
        return _port.QueryCollectionDocuments(
            DatabaseName,
            collectionName.Trim(),
            page.Skip,
            page.Limit,
            NexusViewGuard.NormalizeOptional(filter),
            NexusViewGuard.NormalizeOptional(indexFieldName),
            NexusViewGuard.NormalizeOptional(indexValue));
    }

    public Result<string> GetDocumentJson(string collectionName, string documentId)
    {
        // Checks run in argument order and stop at the first blank one, so a blank collection name
        // is reported even when the id is blank too.
        if (NexusViewGuard.RequireToken(collectionName, "collection name").IsError(out var nameErr))
            return NexusResult.Fail<string>(nameErr!);
        if (NexusViewGuard.RequireToken(documentId, "document id").IsError(out var idErr))
            return NexusResult.Fail<string>(idErr!);
        return _port.GetDocumentJson(DatabaseName, collectionName.Trim(), documentId.Trim());
    }

    public Result UpsertDocument(string collectionName, string documentId, string jsonBody)
    {
        if (NexusViewGuard.RequireToken(collectionName, "collection name").IsError(out var nameErr))
            return NexusResult.Fail(nameErr!);
        if (NexusViewGuard.RequireToken(documentId, "document id").IsError(out var idErr))
            return NexusResult.Fail(idErr!);
        // The JSON body must be non-blank but is forwarded untrimmed and unparsed. Names are
        // trimmed only after validation, so Trim never sees null.
        if (NexusViewGuard.RequireToken(jsonBody, "document JSON").IsError(out var jsonErr))
            return NexusResult.Fail(jsonErr!);
        return _port.UpsertDocument(
            DatabaseName,
            collectionName.Trim(),
            documentId.Trim(),
            jsonBody);
    }

    public Result DeleteDocument(string collectionName, string documentId)
    {
        if (NexusViewGuard.RequireToken(collectionName, "collection name").IsError(out var nameErr))
            return NexusResult.Fail(nameErr!);
        if (NexusViewGuard.RequireToken(documentId, "document id").IsError(out var idErr))
            return NexusResult.Fail(idErr!);
        return _port.DeleteDocument(DatabaseName, collectionName.Trim(), documentId.Trim());
    }

    public Result EnsureCollection(
        string collectionName,
        IReadOnlyList<string> indexFields)
    {
        if (NexusViewGuard.RequireToken(collectionName, "collection name").IsError(out var err))
            return NexusResult.Fail(err!);
        // The index field list is forwarded as given with no check here, and the two trailing
        // arguments are always null.
        return _port.EnsureCollection(
            DatabaseName,
            collectionName.Trim(),
            indexFields,
            null,
            null);
    }

    public Result RegisterSecondaryIndex(string collectionName, string fieldName)
    {
        if (NexusViewGuard.RequireToken(collectionName, "collection name").IsError(out var nameErr))
            return NexusResult.Fail(nameErr!);
        if (NexusViewGuard.RequireToken(fieldName, "index field name").IsError(out var fieldErr))
            return NexusResult.Fail(fieldErr!);
        return _port.RegisterSecondaryIndex(
            DatabaseName,
            collectionName.Trim(),
            fieldName.Trim());
    }
}
