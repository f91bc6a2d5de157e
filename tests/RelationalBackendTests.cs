/*
 * Tests of the relational view backend over a started in-memory relational engine. The constructor
 * runs before each test; it opens database "ledger" from a URI with a trailing space and inserts
 * three orders, out of key order, under " sales.orders ", expecting a count of 3. The tests check
 * inserts, schema listing, filtered paging, lookups and deletes by key, argument checks and the
 * scheme rule.
 */
using System;
using System.Linq;
using Lorrovex.Nexus.Abstractions;
using Lorrovex.Nexus.Engines;
using Xunit;
using static Lorrovex.Nexus.Client.View.Tests.Check;

namespace Lorrovex.Nexus.Client.View.Tests;

public class RelationalBackendTests
{
    private readonly InMemoryRelationalEngine _engine = new();
    private readonly NexusRelationalViewBackend _backend;

    public RelationalBackendTests()
    {
        _engine.Start();
        // The trailing space after the database name is expected to be trimmed, giving "ledger".
        _backend = Ok(NexusViewBackendFactory.OpenRelational("nexus+relational://localhost/ledger ", _engine));
        // The type name is expected to be trimmed before it is split. o-3 holds "ADA" in capitals,
        // which the "ada" filter below still matches.
        Assert.Equal(3, Ok(_backend.InsertUtf8StringRows(
            " sales.orders ",
            [["o-2", "Grace", "8.00"], ["o-1", "Ada", "12.50"], ["o-3", "ADA", "3.75"]])));
    }

    [Fact]
    public void Open_binds_the_trimmed_database_and_the_engines_state()
    {
        Assert.Equal("ledger", _backend.DatabaseName);
        Assert.True(_backend.IsStarted);
        Assert.Equal(_engine.WireEngineVersion, _backend.WireEngineVersion);
    }

    [Fact]
    public void Insert_makes_the_table_and_refuses_the_whole_batch_on_a_bad_row()
    {
        // An empty batch succeeds with a count of 0.
        Assert.Equal(0, Ok(_backend.InsertUtf8StringRows("sales.customers", [])));
        Assert.Equal(1, Ok(_backend.InsertUtf8StringRows("hr.staff", [["s-1", "Ada"]])));
        // A key repeated inside one batch fails, as does a key already stored. In the second case
        // s-3 is not inserted either, which the count of 1 below confirms.
        Assert.StartsWith("NXS_REL_ENGINE_DUPLICATE", Fails(_backend.InsertUtf8StringRows("hr.staff", [["s-2"], ["s-2"]])).Message);
        Assert.StartsWith("NXS_REL_ENGINE_DUPLICATE", Fails(_backend.InsertUtf8StringRows("hr.staff", [["s-3"], ["s-1"]])).Message);
        // An empty row and a blank first value both count as a missing key.
        Assert.StartsWith("NXS_REL_ENGINE_KEY", Fails(_backend.InsertUtf8StringRows("hr.staff", [["s-4"], []])).Message);
        Assert.StartsWith("NXS_REL_ENGINE_KEY", Fails(_backend.InsertUtf8StringRows("hr.staff", [[" ", "x"]])).Message);
        // A type name without a dot is refused.
        Assert.StartsWith("NXS_REL_ENGINE_TYPE", Fails(_backend.InsertUtf8StringRows("staff", [["s-5"]])).Message);
        Assert.Equal(1, Ok(_backend.ListRows("hr", "staff", 0, 10, null)).TotalCount);
    }

    [Fact]
    public void ListSchemas_gives_sorted_schemas_and_tables()
    {
        Ok(_backend.InsertUtf8StringRows("sales.customers", [["Ada"]]));
        Ok(_backend.InsertUtf8StringRows("hr.staff", [["s-1"]]));
        var schemas = Ok(_backend.ListSchemas()).Schemas;
        // Schemas and tables come back in ordinal order: hr before sales, customers before orders.
        Assert.Equal(["hr", "sales"], schemas.Select(s => s.Name));
        Assert.Equal(["customers", "orders"], schemas[1].TableNames);
    }

    [Fact]
    public void ListRows_pages_filtered_rows_in_key_order()
    {
        // Skip -1 becomes 0 and limit 0 becomes the default 50. An empty filter matches every row,
        // listed by key.
        Assert.Equal(["o-1", "o-2", "o-3"], Ok(_backend.ListRows("sales", "orders", -1, 0, "")).Rows.Select(r => r.PrimaryKey));
        // Names and filter are expected to be trimmed. "ada" matches o-1 and o-3 in any case, so
        // TotalCount is 2, and skip 1 with limit 1 gives o-3.
        var page = Ok(_backend.ListRows(" sales ", " orders ", 1, 1, " ada "));
        Assert.Equal((2, 1), (page.TotalCount, page.Limit));
        Assert.Equal(["o-3", "ADA", "3.75"], Assert.Single(page.Rows).Values);
        Assert.Equal(InMemoryRelationalEngine.Code, Fails(_backend.ListRows("sales", "refunds", 0, 10, null)).Code);
    }

    [Fact]
    public void Get_and_delete_work_by_primary_key()
    {
        // The key is expected to be trimmed.
        var row = Ok(_backend.GetRowByPrimaryKey("sales", "orders", " o-2 "));
        Assert.Equal(("sales", "orders", "o-2"), (row.SchemaName, row.TableName, row.PrimaryKey));
        Assert.Equal(["o-2", "Grace", "8.00"], row.Values);
        Ok(_backend.DeleteRowByPrimaryKey("sales", "orders", "o-2"));
        Assert.StartsWith("NXS_REL_ENGINE_NO_ROW", Fails(_backend.GetRowByPrimaryKey("sales", "orders", "o-2")).Message);
        Assert.StartsWith("NXS_REL_ENGINE_NO_ROW", Fails(_backend.DeleteRowByPrimaryKey("sales", "orders", "o-2")).Message);
        // There is no table orders under schema hr, so the table check fails before any key
        // lookup.
        Assert.StartsWith("NXS_REL_ENGINE_NO_TABLE", Fails(_backend.DeleteRowByPrimaryKey("hr", "orders", "o-1")).Message);
        Assert.Equal(2, Ok(_backend.ListRows("sales", "orders", 0, 10, null)).TotalCount);
    }

    [Fact]
    public void Argument_checks_run_schema_table_key_in_order_and_change_nothing()
    {
        // All three arguments are blank, yet only the schema is named, so the schema is checked
        // first.
        Assert.Equal("NXS_VIEW_INVALID: schema name is required", Fails(_backend.DeleteRowByPrimaryKey(" ", "", "")).Message);
        Assert.Equal("NXS_VIEW_INVALID: table name is required", Fails(_backend.GetRowByPrimaryKey("sales", " ", "")).Message);
        Assert.Equal("NXS_VIEW_INVALID: primary key is required", Fails(_backend.DeleteRowByPrimaryKey("sales", "orders", null!)).Message);
        Assert.Equal("NXS_VIEW_INVALID: schema name is required", Fails(_backend.ListRows("", "", 0, 10, null)).Message);
        // A null row list and a blank type name both fail the backend's own check.
        Assert.Equal(NexusViewErrors.Code, Fails(_backend.InsertUtf8StringRows("sales.orders", null!)).Code);
        Assert.Equal(NexusViewErrors.Code, Fails(_backend.InsertUtf8StringRows(" ", [["o-9"]])).Code);
        Assert.Equal(3, Ok(_backend.ListRows("sales", "orders", 0, 10, null)).TotalCount);
    }

    [Fact]
    public void The_constructor_throws_for_a_document_uri_where_OpenRelational_fails()
    {
        const string uri = "nexus+document://localhost/ledger";
        var parsed = Ok(NexusConnectionUri.TryParse(uri));
        Assert.Throws<ArgumentException>(() => new NexusRelationalViewBackend(_engine, parsed));
        Assert.StartsWith("NXS_VIEW_SCHEME", Fails(NexusViewBackendFactory.OpenRelational(uri, _engine)).Message);
    }
}
