/*
 * Parses a connection URI, checks that it names the expected engine scheme and a database, and
 * only then builds the matching backend around the given port. URI problems come back as failed
 * results, while a null port throws.
 */
using System;
using Lorrovex.Nexus.Abstractions;
using Robotico.Result;

namespace Lorrovex.Nexus.Client.View;

/// <summary>Typed open paths for admin surfaces (document / relational engine wire).</summary>
public static class NexusViewBackendFactory
{
    public static Result<NexusConnectionUri.Parsed> BindDocument(string connectionUri)
        => NexusViewGuard.Bind(connectionUri, "nexus+document");

    public static Result<NexusConnectionUri.Parsed> BindRelational(string connectionUri)
        => NexusViewGuard.Bind(connectionUri, "nexus+relational");

    public static Result<NexusDocumentViewBackend> OpenDocument(
        string connectionUri,
        IDocumentEngineWirePort port)
    {
        ArgumentNullException.ThrowIfNull(port);
        var bound = BindDocument(connectionUri);
        // On failure the binding error is passed through unchanged. On success the constructor's
        // own scheme and database checks repeat and pass.
        if (!bound.IsSuccess(out var parsed, out var err))
            return NexusResult.Fail<NexusDocumentViewBackend>(err!);
        return Result.Success<NexusDocumentViewBackend>(
            new NexusDocumentViewBackend(port, parsed!));
    }

    public static Result<NexusRelationalViewBackend> OpenRelational(
        string connectionUri,
        IRelationalEngineWirePort port)
    {
        ArgumentNullException.ThrowIfNull(port);
        // Same flow as OpenDocument, with the relational scheme.
        var bound = BindRelational(connectionUri);
        if (!bound.IsSuccess(out var parsed, out var err))
            return NexusResult.Fail<NexusRelationalViewBackend>(err!);
        return Result.Success<NexusRelationalViewBackend>(
            new NexusRelationalViewBackend(port, parsed!));
    }
}
