using System.Collections.Generic;
using Lorrovex.Nexus.Abstractions;
using Robotico.Result;

namespace Lorrovex.Nexus.Client.View;

/// <summary>
/// Document-native admin surface over the document engine wire.
/// </summary>
public interface INexusDocumentViewBackend
{
    /// <summary>
    /// Implementations shown store this trimmed, and every call is scoped to this one database.
    /// </summary>
    string DatabaseName { get; }
    NexusConnectionUri.Parsed Connection { get; }
    bool IsStarted { get; }
    string WireEngineVersion { get; }

    /// <summary>Every collection registered on the database.</summary>
    Result<DocumentDatabaseCollectionsSnapshot> ListCollections();

    /// <summary>Admin pagination: there is no unpaged document enumeration.</summary>
    Result<DocumentCollectionDocumentsSnapshot> ListDocuments(
        string collectionName,
        int skip,
        int limit,
        string? filter);

    /// <summary>Read-only secondary-index query.</summary>
    Result<DocumentCollectionDocumentsSnapshot> QueryDocuments(
        string collectionName,
        int skip,
        int limit,
        string? filter,
        string indexFieldName,
        string indexValue);

    /// <summary>
    /// Returns the stored document as a JSON string; collection name and id are required.
    /// </summary>
    Result<string> GetDocumentJson(string collectionName, string documentId);

    /// <summary>
    /// Insert or replace by id; all three arguments must be non-blank.
    /// </summary>
    Result UpsertDocument(string collectionName, string documentId, string jsonBody);

    Result DeleteDocument(string collectionName, string documentId);

    /// <summary>Registers the collection with its index fields.</summary>
    Result EnsureCollection(string collectionName, IReadOnlyList<string> indexFields);

    /// <summary>
    /// Adds an index field to an existing collection name; both arguments are required.
    /// </summary>
    Result RegisterSecondaryIndex(string collectionName, string fieldName);
}

/// <summary>
/// Relational-shaped admin surface over the relational engine wire.
/// INSERT/DELETE are exposed here; there is no UPDATE.
/// </summary>
public interface INexusRelationalViewBackend
{
    string DatabaseName { get; }
    NexusConnectionUri.Parsed Connection { get; }
    bool IsStarted { get; }
    string WireEngineVersion { get; }

    Result<RelationalDatabaseSchemasSnapshot> ListSchemas();

    Result<RelationalTableRowsSnapshot> ListRows(
        string schemaName,
        string tableName,
        int skip,
        int limit,
        string? filter);

    /// <summary>
    /// The primary key is passed as one trimmed string; compound keys have no separate form here.
    /// </summary>
    Result<RelationalTableRowMetadata> GetRowByPrimaryKey(
        string schemaName,
        string tableName,
        string primaryKey);

    /// <summary>
    /// Inserts rows of UTF-8 string columns for the given logical type.
    /// </summary>
    Result<int> InsertUtf8StringRows(
        string logicalTypeName,
        IReadOnlyList<IReadOnlyList<string>> rows);

    /// <summary>
    /// Schema, table and key are all required, and checked in that order.
    /// </summary>
    Result DeleteRowByPrimaryKey(string schemaName, string tableName, string primaryKey);
}
