/*
 * Tests that bind a connection URI to a backend with no engine. Each Bind accepts only its own
 * scheme and takes the first path segment as the database. The error code is NXS_URI when the URI
 * cannot be split and NXS_VIEW when its parts are wrong.
 */
using Xunit;

namespace Lorrovex.Nexus.Client.View.Tests;

public class FactoryBindTests
{
    [Fact]
    public void Bind_accepts_each_backends_own_scheme()
    {
        // The "?x=1" ends the segment, and "/extra" below is ignored after the first segment.
        Assert.True(NexusViewBackendFactory.BindDocument("nexus+document://localhost:7400/shop?x=1")
            .IsSuccess(out var document, out _));
        Assert.Equal(("nexus+document", "shop"), (document!.Scheme, document.Database));
        Assert.True(NexusViewBackendFactory.BindRelational("nexus+relational://db-host/ledger/extra")
            .IsSuccess(out var relational, out _));
        Assert.Equal(("nexus+relational", "ledger"), (relational!.Scheme, relational.Database));
    }

    [Theory]
    [InlineData("nexus+relational://h/shop", "NXS_VIEW", "NXS_VIEW_SCHEME: expected nexus+document, got 'nexus+relational'")]
    [InlineData(" nexus+document://h/shop", "NXS_VIEW", "got ' nexus+document'")]
    [InlineData("nexus+document://h", "NXS_VIEW", "NXS_VIEW_DATABASE")]
    [InlineData("nexus+document://h/ /x", "NXS_VIEW", "NXS_VIEW_DATABASE")]
    [InlineData("  ", "NXS_URI", "NXS_URI_EMPTY")]
    [InlineData("localhost/shop", "NXS_URI", "NXS_URI_FORMAT")]
    public void Bind_fails_with_a_code_that_tells_which_check(string uri, string code, string message)
    {
        Assert.False(NexusViewBackendFactory.BindDocument(uri).IsSuccess(out _, out var error));
        Assert.Equal(code, error!.Code);
        Assert.Contains(message, error.Message);
    }
}
