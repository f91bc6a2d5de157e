/*
 * Runs both view backends against started in-memory engines and prints one line per call. The
 * document half opens the "shop" database through NexusViewBackendFactory, creates a collection
 * indexed on sku, stores three products, adds an index on size, then lists, queries, reads and
 * deletes. The relational half opens "ledger", inserts rows, lists schemas and rows, then reads
 * and deletes by key. Each half ends with a blank name, which prints a failure.
 */
using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using Lorrovex.Nexus.Client.View;
using Lorrovex.Nexus.Engines;
using Robotico.Result;

var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var documentEngine = new InMemoryDocumentEngine();
documentEngine.Start();
NexusViewBackendFactory.OpenDocument("nexus+document://localhost:7400/shop", documentEngine)
    .IsSuccess(out var documents, out _);
Console.WriteLine($"document backend: {documents!.DatabaseName} on {documents.WireEngineVersion}");
Show("EnsureCollection", documents.EnsureCollection("products", ["sku"]));
Show("Upsert p1", documents.UpsertDocument("products", "p1", """{"sku":"A-1","name":"Desk lamp"}"""));
Show("Upsert p2", documents.UpsertDocument("products", "p2", """{"sku":"B-7","name":"Floor lamp"}"""));
Show("Upsert p3", documents.UpsertDocument("products", "p3", """{"sku":"C-2","name":"Chair","size":4}"""));
Show("RegisterSecondaryIndex", documents.RegisterSecondaryIndex("products", "size"));
ShowValue("ListCollections", documents.ListCollections());
// The filter matches "lamp" in any case anywhere in the stored JSON, so p1 and p2 come back and p3
// does not.
ShowValue("ListDocuments 'lamp'", documents.ListDocuments("products", 0, 10, "lamp"));
ShowValue("QueryDocuments sku=B-7", documents.QueryDocuments("products", 0, 10, null, "sku", "B-7"));
ShowValue("GetDocumentJson p3", documents.GetDocumentJson("products", "p3"));
Show("DeleteDocument p3", documents.DeleteDocument("products", "p3"));
ShowValue("GetDocumentJson with a blank collection", documents.GetDocumentJson(" ", "p1"));

var relationalEngine = new InMemoryRelationalEngine();
relationalEngine.Start();
NexusViewBackendFactory.OpenRelational("nexus+relational://localhost:7500/ledger", relationalEngine)
    .IsSuccess(out var relational, out _);
Console.WriteLine($"relational backend: {relational!.DatabaseName} on {relational.WireEngineVersion}");
// The name is split at the dot into schema sales and table orders, and each row's first value is
// its primary key; the call prints the inserted count, 3.
ShowValue("Insert sales.orders", relational.InsertUtf8StringRows(
    "sales.orders",
    [["o-1", "Ada", "12.50"], ["o-2", "Grace", "8.00"], ["o-3", "Ada", "3.75"]]));
ShowValue("Insert sales.customers", relational.InsertUtf8StringRows("sales.customers", [["Ada", "London"]]));
ShowValue("ListSchemas", relational.ListSchemas());
ShowValue("ListRows", relational.ListRows("sales", "orders", 0, 10, null));
ShowValue("ListRows 'ada'", relational.ListRows("sales", "orders", 0, 10, "ada"));
ShowValue("GetRowByPrimaryKey o-2", relational.GetRowByPrimaryKey("sales", "orders", "o-2"));
Show("DeleteRowByPrimaryKey o-3", relational.DeleteRowByPrimaryKey("sales", "orders", "o-3"));
ShowValue("ListRows with a blank schema", relational.ListRows("", "orders", 0, 10, null));

static void Show(string job, Result result)
    => Console.WriteLine(result.IsError(out var error) ? $"{job}: {error!.Message}" : $"{job}: ok");

// Not static, unlike Show, because it reads the json options declared at the top.
void ShowValue<T>(string job, Result<T> result)
    => Console.WriteLine(result.IsSuccess(out var value, out var error)
        ? $"{job}: {JsonSerializer.Serialize(value, json)}"
        : $"{job}: {error!.Message}");
