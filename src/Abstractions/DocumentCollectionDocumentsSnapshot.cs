using System.Collections.Generic;

namespace Lorrovex.Nexus.Abstractions;

/// <summary>One page of a collection; TotalCount counts every match, not only this page.</summary>
public sealed record DocumentCollectionDocumentsSnapshot(
    string CollectionName,
    int Skip,
    int Limit,
    int TotalCount,
    IReadOnlyList<DocumentEntry> Documents);

public sealed record DocumentEntry(string Id, string Json);
