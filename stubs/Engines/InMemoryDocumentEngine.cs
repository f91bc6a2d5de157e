// In-memory stand-in for the document engine server, which these machines do not have:
// databases -> collections -> index fields and documents by id, in BCL collections.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Lorrovex.Nexus.Abstractions;
using Robotico.Result;

namespace Lorrovex.Nexus.Engines;

public sealed class InMemoryDocumentEngine : IDocumentEngineWirePort
{
    public const string Code = "NXS_DOC_ENGINE";

    private sealed class Collection
    {
        public SortedSet<string> IndexFields { get; } = new(StringComparer.Ordinal);
        public SortedDictionary<string, string> Documents { get; } = new(StringComparer.Ordinal);
    }

    private readonly Dictionary<string, SortedDictionary<string, Collection>> _databases =
        new(StringComparer.Ordinal);

    public bool IsStarted { get; private set; }

    public string WireEngineVersion => "in-memory document stand-in 1.0";

    public void Start() => IsStarted = true;

    public Result<DocumentDatabaseCollectionsSnapshot> GetDatabaseCollections(string databaseName)
    {
        var collections = _databases.TryGetValue(databaseName, out var found)
            ? found.Select(c => new DocumentCollectionInfo(
                c.Key,
                c.Value.IndexFields.ToList(),
                c.Value.Documents.Count)).ToList()
            : [];
        return Result.Success(new DocumentDatabaseCollectionsSnapshot(databaseName, collections));
    }

    public Result<DocumentCollectionDocumentsSnapshot> GetCollectionDocuments(
        string databaseName,
        string collectionName,
        int skip,
        int limit,
        string? filter)
        => QueryCollectionDocuments(databaseName, collectionName, skip, limit, filter, null, null);

    public Result<DocumentCollectionDocumentsSnapshot> QueryCollectionDocuments(
        string databaseName,
        string collectionName,
        int skip,
        int limit,
        string? filter,
        string? indexFieldName,
        string? indexValue)
    {
        if (Find(databaseName, collectionName) is not { } collection)
            return NexusResult.Fail<DocumentCollectionDocumentsSnapshot>(Missing(collectionName), Code);
        var byIndex = indexFieldName is not null && indexValue is not null;
        if (byIndex && !collection.IndexFields.Contains(indexFieldName!))
            return NexusResult.Fail<DocumentCollectionDocumentsSnapshot>(
                $"NXS_DOC_ENGINE_NO_INDEX: '{indexFieldName}' is not an index of '{collectionName}'",
                Code);
        var matches = collection.Documents
            .Where(d => filter is null || d.Value.Contains(filter, StringComparison.OrdinalIgnoreCase))
            .Where(d => !byIndex || FieldText(d.Value, indexFieldName!) == indexValue)
            .ToList();
        var page = matches.Skip(skip).Take(limit).Select(d => new DocumentEntry(d.Key, d.Value)).ToList();
        return Result.Success(
            new DocumentCollectionDocumentsSnapshot(collectionName, skip, limit, matches.Count, page));
    }

    public Result<string> GetDocumentJson(string databaseName, string collectionName, string documentId)
    {
        if (Find(databaseName, collectionName) is not { } collection)
            return NexusResult.Fail<string>(Missing(collectionName), Code);
        return collection.Documents.TryGetValue(documentId, out var json)
            ? Result.Success(json)
            : NexusResult.Fail<string>(NoDocument(documentId), Code);
    }

    public Result UpsertDocument(string databaseName, string collectionName, string documentId, string jsonBody)
    {
        if (Find(databaseName, collectionName) is not { } collection)
            return NexusResult.Fail(Missing(collectionName), Code);
        try
        {
            using var parsed = JsonDocument.Parse(jsonBody);
            if (parsed.RootElement.ValueKind != JsonValueKind.Object)
                return NexusResult.Fail("NXS_DOC_ENGINE_JSON: a document must be a JSON object", Code);
        }
        catch (JsonException e)
        {
            return NexusResult.Fail($"NXS_DOC_ENGINE_JSON: {e.Message}", Code);
        }
        collection.Documents[documentId] = jsonBody;
        return Result.Success();
    }

    public Result DeleteDocument(string databaseName, string collectionName, string documentId)
    {
        if (Find(databaseName, collectionName) is not { } collection)
            return NexusResult.Fail(Missing(collectionName), Code);
        return collection.Documents.Remove(documentId)
            ? Result.Success()
            : NexusResult.Fail(NoDocument(documentId), Code);
    }

    /// <summary>This stand-in keeps no JSON schema or collation; both are accepted and ignored.</summary>
    public Result EnsureCollection(
        string databaseName,
        string collectionName,
        IReadOnlyList<string>? indexFields,
        string? jsonSchema,
        string? collation)
    {
        if (!_databases.TryGetValue(databaseName, out var collections))
            _databases[databaseName] = collections = new(StringComparer.Ordinal);
        if (!collections.TryGetValue(collectionName, out var collection))
            collections[collectionName] = collection = new Collection();
        collection.IndexFields.UnionWith(indexFields ?? []);
        return Result.Success();
    }

    public Result RegisterSecondaryIndex(string databaseName, string collectionName, string fieldName)
    {
        if (Find(databaseName, collectionName) is not { } collection)
            return NexusResult.Fail(Missing(collectionName), Code);
        collection.IndexFields.Add(fieldName);
        return Result.Success();
    }

    private Collection? Find(string databaseName, string collectionName)
        => _databases.TryGetValue(databaseName, out var collections)
            && collections.TryGetValue(collectionName, out var collection)
            ? collection
            : null;

    /// <summary>A string's text, or the raw JSON of a number or bool; null for anything else.</summary>
    private static string? FieldText(string json, string fieldName)
    {
        using var parsed = JsonDocument.Parse(json);
        if (!parsed.RootElement.TryGetProperty(fieldName, out var value))
            return null;
        return value.ValueKind switch
        {
            JsonValueKind.String => value.GetString(),
            JsonValueKind.Number or JsonValueKind.True or JsonValueKind.False => value.GetRawText(),
            _ => null,
        };
    }

    private static string Missing(string collectionName)
        => $"NXS_DOC_ENGINE_NO_COLLECTION: collection '{collectionName}' does not exist";

    private static string NoDocument(string documentId)
        => $"NXS_DOC_ENGINE_NO_DOCUMENT: no document with id '{documentId}'";
}
