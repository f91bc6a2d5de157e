/*
 * A database's collections, each with its index fields and how many documents it holds.
 */
using System.Collections.Generic;

namespace Lorrovex.Nexus.Abstractions;

public sealed record DocumentDatabaseCollectionsSnapshot(
    string DatabaseName,
    IReadOnlyList<DocumentCollectionInfo> Collections);

public sealed record DocumentCollectionInfo(
    string Name,
    IReadOnlyList<string> IndexFields,
    int DocumentCount);
