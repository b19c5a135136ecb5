using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

// The licence service's address and the console are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The stand-in TV, with the sample apps, and the stand-in licence service on free ports.</summary>
public sealed class StandIns : IDisposable
{
    public const string Key = "test-key";
    public readonly ushort TvPort = FreePort();
    public readonly StandInTv Tv;
    public readonly StandInLicenceService Licence;

    public StandIns()
    {
        Tv = new StandInTv(TvPort, Key, File.ReadAllText("apps.json"));
        var licencePort = FreePort();
        Licence = new StandInLicenceService(licencePort);
        Environment.SetEnvironmentVariable("LICENCE_SERVICE_URL", $"http://127.0.0.1:{licencePort}/");
    }

    public static ushort FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return (ushort)port;
    }

    /// <summary>Runs the action and returns what it printed.</summary>
    public static string Printed(Action action)
    {
        var before = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try { action(); }
        finally { Console.SetOut(before); }
        return printed.ToString();
    }

    public void Dispose()
    {
        Tv.Dispose();
        Licence.Dispose();
    }
}
