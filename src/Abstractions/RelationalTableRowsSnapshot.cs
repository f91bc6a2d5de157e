using System.Collections.Generic;

namespace Lorrovex.Nexus.Abstractions;

/// <summary>One page of a table; TotalCount counts every match, not only this page.</summary>
public sealed record RelationalTableRowsSnapshot(
    string SchemaName,
    string TableName,
    int Skip,
    int Limit,
    int TotalCount,
    IReadOnlyList<RelationalTableRowMetadata> Rows);
