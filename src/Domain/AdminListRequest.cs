namespace Lorrovex.Nexus.Domain;

/// <summary>The page an admin list asks for; build it with Normalize.</summary>
public sealed record AdminListRequest(int Skip, int Limit, string? SortField, bool? SortDescending)
{
    public const int DefaultLimit = 50;
    public const int MaxLimit = 500;

    /// <summary>
    /// Negative skip becomes 0, a limit of 0 or less the default, and one over MaxLimit is cut to it.
    /// </summary>
    public static AdminListRequest Normalize(
        int skip,
        int limit,
        string? sortField,
        bool? sortDescending)
        => new(
            skip < 0 ? 0 : skip,
            limit <= 0 ? DefaultLimit : limit > MaxLimit ? MaxLimit : limit,
            sortField,
            sortDescending);
}
