// Stand-in for the Robotico.Result package, which no registry here serves: only what this project calls.
using Robotico.Result.Errors;

namespace Robotico.Result;

public sealed class Result
{
    private readonly Error? _error;

    private Result(Error? error)
    {
        _error = error;
    }

    public static Result Success() => new(null);

    public static Result<T> Success<T>(T value) => new(value, null);

    public static Result Failure(Error error) => new(error);

    public static Result<T> Failure<T>(Error error) => new(default, error);

    public bool IsError(out Error? error)
    {
        error = _error;
        return error is not null;
    }
}

public sealed class Result<T>
{
    private readonly T? _value;
    private readonly Error? _error;

    internal Result(T? value, Error? error)
    {
        _value = value;
        _error = error;
    }

    public bool IsSuccess(out T? value, out Error? error)
    {
        value = _value;
        error = _error;
        return error is null;
    }
}
