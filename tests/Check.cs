/*
 * Test helpers that unwrap a Result into its value or error and fail the test otherwise. Ok passes
 * the error's message to the assertion, so a failed step shows why.
 */
using Robotico.Result;
using Robotico.Result.Errors;
using Xunit;

namespace Lorrovex.Nexus.Client.View.Tests;

/// <summary>Unwraps results: the value of a success, or the error of a failure.</summary>
internal static class Check
{
    public static T Ok<T>(Result<T> result)
    {
        Assert.True(result.IsSuccess(out var value, out var error), error?.Message);
        return value!;
    }

    public static void Ok(Result result) => Assert.False(result.IsError(out var error), error?.Message);

    public static Error Fails<T>(Result<T> result)
    {
        Assert.False(result.IsSuccess(out _, out var error));
        return error!;
    }

    public static Error Fails(Result result)
    {
        Assert.True(result.IsError(out var error));
        return error!;
    }
}
