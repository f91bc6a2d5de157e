/*
 * One row of a table, with its primary key and values.
 */
using System.Collections.Generic;

namespace Lorrovex.Nexus.Abstractions;

public sealed record RelationalTableRowMetadata(
    string SchemaName,
    string TableName,
    string PrimaryKey,
    IReadOnlyList<string> Values);
