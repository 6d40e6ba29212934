// Stand-in for an Elasticsearch cluster, used by the logging tests (tests/Pelrovex.Tests/LoggingTests.cs)
// in place of a real cluster. It answers what the Serilog Elasticsearch sink (Elasticsearch.Net 7.x)
// asks: the root info with the product check, bulk writes, and gives the kept documents back via _search.
// Start: dotnet run --project stubs/ElasticStub -- [port]   (or: dotnet stubs/ElasticStub/bin/Debug/net10.0/ElasticStub.dll [port])
// Port defaults to 9200; it listens on http://127.0.0.1:PORT/ until killed.
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

var port = args.Length > 0 ? int.Parse(args[0]) : 9200;
var indices = new ConcurrentDictionary<string, List<JsonObject>>();
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"ElasticStub listening on http://127.0.0.1:{port}/");
while (true)
{
    var ctx = await listener.GetContextAsync();
    _ = Task.Run(() => Handle(ctx));
}

void Handle(HttpListenerContext ctx)
{
    var req = ctx.Request;
    var body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
    var path = req.Url!.AbsolutePath.Trim('/');
    Console.WriteLine($"{req.HttpMethod} {req.Url.PathAndQuery}");
    var (status, json) = (req.HttpMethod, path) switch
    {
        (_, "") => (200, Info()),
        ("POST" or "PUT", _) when path == "_bulk" || path.EndsWith("/_bulk") => (200, Bulk(path, body)),
        (_, "_search") => (200, Search(null)),
        (_, _) when path.EndsWith("/_search") => Search(path[..^"/_search".Length]) is { } r ? (200, r) : (404, Error("index_not_found_exception", 404)),
        _ => (404, Error("no handler found for uri [/" + path + "]", 404)),
    };
    var res = ctx.Response;
    res.StatusCode = status;
    // The 7.x client refuses a server without this header (product check on the first GET /).
    res.Headers["X-elastic-product"] = "Elasticsearch";
    res.ContentType = "application/json; charset=UTF-8";
    var bytes = Encoding.UTF8.GetBytes(json.ToJsonString());
    res.ContentLength64 = bytes.Length;
    if (req.HttpMethod != "HEAD") res.OutputStream.Write(bytes);
    res.Close();
}

JsonObject Info() => new()
{
    ["name"] = "elasticstub",
    ["cluster_name"] = "elasticstub",
    ["cluster_uuid"] = "elasticstub",
    ["version"] = new JsonObject
    {
        ["number"] = "7.17.0",
        ["build_flavor"] = "default",
        ["build_type"] = "docker",
        ["lucene_version"] = "8.11.1",
        ["minimum_wire_compatibility_version"] = "6.8.0",
        ["minimum_index_compatibility_version"] = "6.0.0-beta1",
    },
    ["tagline"] = "You Know, for Search",
};

JsonObject Bulk(string path, string body)
{
    // NDJSON: an action line ({"create":{"_index":..}} or "index") followed by the document line;
    // empty lines are skipped (the ECS formatter ends each document with its own newline).
    var items = new JsonArray();
    var lines = body.Split('\n', StringSplitOptions.RemoveEmptyEntries);
    for (var i = 0; i + 1 < lines.Length; i += 2)
    {
        var action = JsonNode.Parse(lines[i])!.AsObject().First();
        var index = (string?)action.Value?["_index"] ?? path[..^"/_bulk".Length];
        var docs = indices.GetOrAdd(index, _ => new List<JsonObject>());
        int id;
        lock (docs)
        {
            docs.Add(JsonNode.Parse(lines[i + 1])!.AsObject());
            id = docs.Count;
        }
        items.Add(new JsonObject
        {
            [action.Key] = new JsonObject
            {
                ["_index"] = index, ["_type"] = "_doc", ["_id"] = id.ToString(), ["_version"] = 1,
                ["result"] = "created", ["_seq_no"] = id - 1, ["_primary_term"] = 1, ["status"] = 201,
                ["_shards"] = new JsonObject { ["total"] = 1, ["successful"] = 1, ["failed"] = 0 },
            },
        });
    }
    return new JsonObject { ["took"] = 1, ["errors"] = false, ["items"] = items };
}

JsonObject? Search(string? index)
{
    if (index != null && !indices.ContainsKey(index)) return null;
    var hits = new JsonArray();
    foreach (var (name, docs) in indices)
        if (index == null || name == index)
            lock (docs)
                for (var i = 0; i < docs.Count; i++)
                    hits.Add(new JsonObject
                    {
                        ["_index"] = name, ["_type"] = "_doc", ["_id"] = (i + 1).ToString(), ["_score"] = 1.0,
                        ["_source"] = docs[i].DeepClone(),
                    });
    return new JsonObject
    {
        ["took"] = 0, ["timed_out"] = false,
        ["_shards"] = new JsonObject { ["total"] = 1, ["successful"] = 1, ["skipped"] = 0, ["failed"] = 0 },
        ["hits"] = new JsonObject
        {
            ["total"] = new JsonObject { ["value"] = hits.Count, ["relation"] = "eq" },
            ["max_score"] = hits.Count > 0 ? 1.0 : null,
            ["hits"] = hits,
        },
    };
}

JsonObject Error(string type, int status) => new()
{
    ["error"] = new JsonObject { ["type"] = type, ["reason"] = type },
    ["status"] = status,
};
