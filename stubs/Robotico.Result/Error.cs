// Stand-in for the Robotico.Result package, which no registry here serves: only what this project calls.
namespace Robotico.Result.Errors;

/// <summary>A failure: what went wrong and the code a caller can branch on.</summary>
public sealed record Error(string Message, string Code);
