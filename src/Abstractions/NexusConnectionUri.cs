using System;
using Robotico.Result;

namespace Lorrovex.Nexus.Abstractions;

/// <summary>Splits a scheme://host/database URI; the callers check what the parts must be.</summary>
public static class NexusConnectionUri
{
    public const string Code = "NXS_URI";

    /// <summary>Scheme is kept as written; Database is the first path segment, possibly blank.</summary>
    public sealed record Parsed(string Scheme, string Database);

    public static Result<Parsed> TryParse(string? connectionUri)
    {
        if (string.IsNullOrWhiteSpace(connectionUri))
            return NexusResult.Fail<Parsed>("NXS_URI_EMPTY: connection URI is required", Code);
        var separator = connectionUri.IndexOf("://", StringComparison.Ordinal);
        if (separator < 0)
            return NexusResult.Fail<Parsed>(
                $"NXS_URI_FORMAT: '{connectionUri}' has no scheme://",
                Code);
        var rest = connectionUri[(separator + 3)..];
        var hostEnd = rest.IndexOfAny(['/', '?', '#']);
        var database = "";
        if (hostEnd >= 0 && rest[hostEnd] == '/')
        {
            var path = rest[(hostEnd + 1)..];
            var segmentEnd = path.IndexOfAny(['/', '?', '#']);
            database = segmentEnd < 0 ? path : path[..segmentEnd];
        }
        return Result.Success(new Parsed(connectionUri[..separator], database));
    }
}
