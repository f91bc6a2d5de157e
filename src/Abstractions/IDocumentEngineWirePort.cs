/*
 * The operations a document engine offers the admin backend: listing collections, paging and
 * querying documents, reading, writing and deleting one document by id, creating collections and
 * adding indexes. Reads return snapshot records, and writes return a plain Result holding only
 * success or an error. GetCollectionDocuments takes the same paging and filter as
 * QueryCollectionDocuments, without the index field and value.
 */
using System.Collections.Generic;
using Robotico.Result;

namespace Lorrovex.Nexus.Abstractions;

/// <summary>The document engine's wire, as the admin backend calls it; the database name comes first.</summary>
public interface IDocumentEngineWirePort
{
    bool IsStarted { get; }
    string WireEngineVersion { get; }

    Result<DocumentDatabaseCollectionsSnapshot> GetDatabaseCollections(string databaseName);

    Result<DocumentCollectionDocumentsSnapshot> GetCollectionDocuments(
        string databaseName,
        string collectionName,
        int skip,
        int limit,
        string? filter);

    Result<DocumentCollectionDocumentsSnapshot> QueryCollectionDocuments(
        string databaseName,
        string collectionName,
        int skip,
        int limit,
        string? filter,
        string? indexFieldName,
        string? indexValue);

    Result<string> GetDocumentJson(string databaseName, string collectionName, string documentId);

    Result UpsertDocument(string databaseName, string collectionName, string documentId, string jsonBody);

    Result DeleteDocument(string databaseName, string collectionName, string documentId);

    /// <summary>
    /// Index fields, JSON schema and collation are all nullable, so a collection can be ensured
    /// with none of them.
    /// </summary>
    Result EnsureCollection(
        string databaseName,
        string collectionName,
        IReadOnlyList<string>? indexFields,
        string? jsonSchema,
        string? collation);

    Result RegisterSecondaryIndex(string databaseName, string collectionName, string fieldName);
}
