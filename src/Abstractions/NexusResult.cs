using Robotico.Result;
using Robotico.Result.Errors;

namespace Lorrovex.Nexus.Abstractions;

/// <summary>Builds failed results; the error forms pass an earlier failure on unchanged.</summary>
public static class NexusResult
{
    public static Result Fail(string message, string code) => Result.Failure(new Error(message, code));

    public static Result<T> Fail<T>(string message, string code)
        => Result.Failure<T>(new Error(message, code));

    public static Result Fail(Error error) => Result.Failure(error);

    public static Result<T> Fail<T>(Error error) => Result.Failure<T>(error);
}
