/*
 * Tests of the document view backend over a started in-memory document engine. The constructor
 * runs before each test, so each test gets a fresh engine and backend. It opens database "shop"
 * from a URI with spaces and a query, then stores products p1 to p3 in a collection indexed on
 * sku. The tests check listing, paging, index queries, single-document changes, argument checks
 * and the scheme rule against that data.
 */
using System;
using System.Linq;
using Lorrovex.Nexus.Abstractions;
using Lorrovex.Nexus.Engines;
using Xunit;
using static Lorrovex.Nexus.Client.View.Tests.Check;

namespace Lorrovex.Nexus.Client.View.Tests;

public class DocumentBackendTests
{
    private readonly InMemoryDocumentEngine _engine = new();
    private readonly NexusDocumentViewBackend _backend;

    public DocumentBackendTests()
    {
        _engine.Start();
        // TryParse keeps the segment " shop " as written, cut at the '?'. The test below expects
        // DatabaseName trimmed to "shop", while Connection still holds the spaces.
        _backend = Ok(NexusViewBackendFactory.OpenDocument("nexus+document://localhost:7400/ shop ?t=1", _engine));
        Ok(_backend.EnsureCollection("products", ["sku"]));
        // Stored out of id order, yet listings below come back p1, p2, p3, so order follows the
        // id, not insertion.
        Ok(_backend.UpsertDocument("products", "p2", """{"sku":"B-7","name":"Floor LAMP","size":4}"""));
        Ok(_backend.UpsertDocument("products", "p1", """{"sku":"A-1","name":"Desk lamp","size":2}"""));
        Ok(_backend.UpsertDocument("products", "p3", """{"sku":"C-2","name":"Chair","size":4}"""));
    }

    [Fact]
    public void Open_binds_the_trimmed_database_and_the_engines_state()
    {
        Assert.Equal("shop", _backend.DatabaseName);
        Assert.Equal(("nexus+document", " shop "), (_backend.Connection.Scheme, _backend.Connection.Database));
        Assert.True(_backend.IsStarted);
        Assert.Equal(_engine.WireEngineVersion, _backend.WireEngineVersion);
    }

    [Fact]
    public void ListCollections_gives_index_fields_and_document_counts()
    {
        var collection = Assert.Single(Ok(_backend.ListCollections()).Collections);
        Assert.Equal(("products", 3), (collection.Name, collection.DocumentCount));
        Assert.Equal(["sku"], collection.IndexFields);
    }

    [Fact]
    public void ListDocuments_pages_filtered_documents_in_id_order()
    {
        // The filter is expected to be trimmed. "lamp" matches p1 and p2 in any case (p2 has
        // "LAMP"), so TotalCount is 2, and skip 1 leaves only p2.
        var page = Ok(_backend.ListDocuments("products", 1, 5, " lamp "));
        Assert.Equal(2, page.TotalCount);
        Assert.Equal("p2", Assert.Single(page.Documents).Id);
        // A blank filter acts as none, giving all three.
        Assert.Equal(["p1", "p2", "p3"], Ok(_backend.ListDocuments("products", 0, 5, " ")).Documents.Select(d => d.Id));
    }

    [Fact]
    public void QueryDocuments_matches_an_indexed_field_and_refuses_others()
    {
        Assert.Equal("p2", Assert.Single(Ok(_backend.QueryDocuments("products", 0, 5, null, "sku", "B-7")).Documents).Id);
        // The field name is expected to be trimmed. p2 and p3 both have size 4, read as the
        // number's raw text "4", and the "chair" filter then leaves only p3.
        Ok(_backend.RegisterSecondaryIndex("products", " size "));
        var sized = Ok(_backend.QueryDocuments("products", 0, 5, "chair", "size", "4"));
        Assert.Equal("p3", Assert.Single(sized.Documents).Id);
        // A blank index field with an empty value is expected to query without the index, so all
        // three match.
        Assert.Equal(3, Ok(_backend.QueryDocuments("products", 0, 5, null, " ", "")).TotalCount);
        Assert.StartsWith("NXS_DOC_ENGINE_NO_INDEX", Fails(_backend.QueryDocuments("products", 0, 5, null, "name", "Chair")).Message);
    }

    [Fact]
    public void Get_upsert_and_delete_work_by_id()
    {
        // Collection and id are expected to be trimmed, so this replaces p1, and its stored text
        // comes back unchanged.
        Ok(_backend.UpsertDocument(" products ", " p1 ", """{"sku":"A-1","name":"Desk"}"""));
        Assert.Equal("""{"sku":"A-1","name":"Desk"}""", Ok(_backend.GetDocumentJson("products", "p1")));
        Assert.StartsWith("NXS_DOC_ENGINE_JSON", Fails(_backend.UpsertDocument("products", "p4", "{nope")).Message);
        Assert.StartsWith("NXS_DOC_ENGINE_NO_COLLECTION", Fails(_backend.UpsertDocument("orders", "o1", "{}")).Message);
        Ok(_backend.DeleteDocument("products", "p1"));
        // Once p1 is deleted, both a read and a second delete fail with the engine's code.
        Assert.Equal(InMemoryDocumentEngine.Code, Fails(_backend.GetDocumentJson("products", "p1")).Code);
        Assert.Equal(InMemoryDocumentEngine.Code, Fails(_backend.DeleteDocument("products", "p1")).Code);
    }

    [Fact]
    public void EnsureCollection_again_only_adds_missing_fields_and_RegisterSecondaryIndex_needs_the_collection()
    {
        // sku is already an index, so only name is added. Fields come back sorted: name, then sku.
        Ok(_backend.EnsureCollection("products", ["name", "sku"]));
        Ok(_backend.EnsureCollection("empty", null!));
        var collections = Ok(_backend.ListCollections()).Collections;
        Assert.Equal(["empty", "products"], collections.Select(c => c.Name));
        Assert.Equal(["name", "sku"], collections[1].IndexFields);
        Assert.Equal(3, collections[1].DocumentCount);
        Assert.StartsWith("NXS_DOC_ENGINE_NO_COLLECTION", Fails(_backend.RegisterSecondaryIndex("orders", "total")).Message);
    }

    [Fact]
    public void Blank_input_fails_with_NXS_VIEW_INVALID_and_changes_nothing()
    {
        Assert.Equal("NXS_VIEW_INVALID: collection name is required", Fails(_backend.UpsertDocument(" ", "p9", "{}")).Message);
        Assert.Equal("NXS_VIEW_INVALID: document id is required", Fails(_backend.DeleteDocument("products", "")).Message);
        Assert.Equal("NXS_VIEW_INVALID: document JSON is required", Fails(_backend.UpsertDocument("products", "p1", " ")).Message);
        // The first argument is the collection name, and null fails the backend's own check with
        // the NXS_VIEW code.
        Assert.Equal(NexusViewErrors.Code, Fails(_backend.EnsureCollection(null!, ["x"])).Code);
        Assert.Equal(3, Ok(_backend.ListCollections()).Collections.Single().DocumentCount);
    }

    [Fact]
    public void Paging_is_normalized_before_the_engine_sees_it()
    {
        var first = Ok(_backend.ListDocuments("products", -3, 0, null));
        // Skip -3 becomes 0 and limit 0 becomes the default 50. The 10000 below is cut to 500.
        Assert.Equal((0, 50, 3), (first.Skip, first.Limit, first.Documents.Count));
        Assert.Equal(500, Ok(_backend.QueryDocuments("products", 0, 10000, null, "sku", "A-1")).Limit);
    }

    [Fact]
    public void The_constructor_throws_for_a_relational_uri_where_OpenDocument_fails()
    {
        const string uri = "nexus+relational://localhost/shop";
        var parsed = Ok(NexusConnectionUri.TryParse(uri));
        // For the wrong scheme the constructor throws, while OpenDocument turns the same case into
        // an NXS_VIEW_SCHEME failure.
        Assert.Throws<ArgumentException>(() => new NexusDocumentViewBackend(_engine, parsed));
        Assert.StartsWith("NXS_VIEW_SCHEME", Fails(NexusViewBackendFactory.OpenDocument(uri, _engine)).Message);
    }
}
