// Stand-ins for the two outside parties the library talks to, neither of which can be had here:
// a Sony TV's app-control API (a device) and the licence service (an outside server), which
// always refuses. Both listen on 127.0.0.1 only and print each request they handle.
// Usage: dotnet run --project stubs/Servers -- <tv port> <pre-shared key> <apps file> <licence port>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

public static class Program
{
    public static void Main(string[] args)
    {
        using var tv = new StandInTv(int.Parse(args[0]), args[1], File.ReadAllText(args[2]));
        using var licence = new StandInLicenceService(int.Parse(args[3]));
        Console.WriteLine($"Stand-in TV on 127.0.0.1:{args[0]}, stand-in licence service on 127.0.0.1:{args[3]}");
        Thread.Sleep(Timeout.Infinite);
    }
}

public abstract class StandInServer : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();

    protected StandInServer(int port)
    {
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
        Task.Run(Serve);
    }

    private async Task Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            using var reader = new StreamReader(context.Request.InputStream);
            var (status, body) = Answer(context.Request, reader.ReadToEnd());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
            context.Response.Close();
        }
    }

    protected abstract (int, string) Answer(HttpListenerRequest request, string body);

    public void Dispose() => _listener.Close();
}

/// <summary>
/// Answers POST /sony/appControl from a fixed list of installed apps, and keeps which one is active.
/// </summary>
public class StandInTv : StandInServer
{
    private readonly string _psk;
    private readonly JsonArray _apps;

    public StandInTv(int port, string psk, string appsJson) : base(port)
    {
        _psk = psk;
        _apps = JsonNode.Parse(appsJson).AsArray();
    }

    public string ActiveApp { get; private set; }

    protected override (int, string) Answer(HttpListenerRequest request, string body)
    {
        Console.WriteLine($"TV: {request.HttpMethod} {request.Url.AbsolutePath} {body}");
        if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/sony/appControl")
            return (404, "");
        if (request.Headers["X-Auth-PSK"] != _psk)
            return (403, "");

        var call = JsonNode.Parse(body);
        var id = call["id"]?.DeepClone();
        switch ((string)call["method"])
        {
            case "getApplicationList":
                return Result(new JsonArray(_apps.DeepClone()), id);
            case "setActiveApp":
                var uri = (string)call["params"]?[0]?["uri"];
                if (!_apps.Any(app => (string)app["uri"] == uri))
                    return Error(3, $"Illegal Argument: no app has the uri {uri}", id);
                ActiveApp = uri;
                return Result(new JsonArray(), id);
            case "terminateApps":
                ActiveApp = null;
                return Result(new JsonArray(), id);
            default:
                return Error(12, $"No Such Method: {call["method"]}", id);
        }
    }

    private static (int, string) Result(JsonArray result, JsonNode id) =>
        (200, new JsonObject { ["result"] = result, ["id"] = id }.ToJsonString());

    private static (int, string) Error(int code, string description, JsonNode id) =>
        (200, new JsonObject { ["error"] = new JsonArray(code, description), ["id"] = id }.ToJsonString());
}

/// <summary>Refuses every licence, whatever it is sent.</summary>
public class StandInLicenceService : StandInServer
{
    public StandInLicenceService(int port) : base(port) { }

    protected override (int, string) Answer(HttpListenerRequest request, string body)
    {
        Console.WriteLine($"Licence service: refusing {body}");
        return (200, "{\"error_code\":\"1\",\"message\":\"the stand-in licence service grants no licence\"}");
    }
}
