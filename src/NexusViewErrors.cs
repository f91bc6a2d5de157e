/*
 * Holds the shared error code and the input helpers both backends use: a required-text check,
 * blank-to-null trimming, page normalization and URI binding.
 */
using System;
using Lorrovex.Nexus.Abstractions;
using Lorrovex.Nexus.Domain;
using Robotico.Result;

namespace Lorrovex.Nexus.Client.View;

public static class NexusViewErrors
{
    public const string Code = "NXS_VIEW";
}

internal static class NexusViewGuard
{
    /// <summary>
    /// Whitespace-only counts as missing, so "  " fails with a message naming what.
    /// </summary>
    public static Result RequireToken(string? value, string what)
    {
        if (string.IsNullOrWhiteSpace(value))
            return NexusResult.Fail(
                $"NXS_VIEW_INVALID: {what} is required",
                NexusViewErrors.Code);
        return Result.Success();
    }

    /// <summary>
    /// Example: " a=1 " becomes "a=1", while null, empty or "  " become null.
    /// </summary>
    public static string? NormalizeOptional(string? value)
        => string.IsNullOrWhiteSpace(value) ? null : value.Trim();

    public static AdminListRequest Page(int skip, int limit)
        => AdminListRequest.Normalize(
            skip,
            limit,
            null,
            null);

    /// <summary>
    /// Checks run parse, then exact scheme, then database presence, and each failure returns at
    /// once. A URI with a wrong scheme and no database therefore reports only the scheme.
    /// </summary>
    public static Result<NexusConnectionUri.Parsed> Bind(
        string connectionUri,
        string expectedScheme)
    {
        var parsed = NexusConnectionUri.TryParse(connectionUri);
        if (!parsed.IsSuccess(out var value, out var err))
            return NexusResult.Fail<NexusConnectionUri.Parsed>(err!);
        if (!string.Equals(value!.Scheme, expectedScheme, StringComparison.Ordinal))
            return NexusResult.Fail<NexusConnectionUri.Parsed>(
                $"NXS_VIEW_SCHEME: expected {expectedScheme}, got '{value.Scheme}'",
                NexusViewErrors.Code);
        if (string.IsNullOrWhiteSpace(value.Database))
            return NexusResult.Fail<NexusConnectionUri.Parsed>(
                "NXS_VIEW_DATABASE: connection URI must include a logical database path",
                NexusViewErrors.Code);
        return Result.Success(value);
    }
}
