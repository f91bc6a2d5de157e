/*
 * A database's schemas, each with the names of its tables.
 */
using System.Collections.Generic;

namespace Lorrovex.Nexus.Abstractions;

public sealed record RelationalDatabaseSchemasSnapshot(
    string DatabaseName,
    IReadOnlyList<RelationalSchemaInfo> Schemas);

public sealed record RelationalSchemaInfo(string Name, IReadOnlyList<string> TableNames);
