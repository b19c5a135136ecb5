/*
 * Calls SonyHttpClient against the TV that the shared StandIns fixture serves on TvPort, and
 * checks both the return value and the out message of each call. One test serves its own
 * mismatched reply, and one runs LicenceChecker against the fixture's licence service. xUnit runs
 * these tests one at a time, but the TV's state, such as its active app, carries over from one
 * test to the next.
 */
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using quateLix;
using Xunit;
using Zenvatix.SimplSharp.Sony;

/// <summary>Jobs 2 to 5 and 7 against the stand-in TV, and the licence check, from behind the licence check.</summary>
public class TvTests : IClassFixture<StandIns>
{
    private readonly StandIns _standIns;
    private readonly SonyHttpClient _client;

    public TvTests(StandIns standIns)
    {
        _standIns = standIns;
        _client = new SonyHttpClient("127.0.0.1", standIns.TvPort, StandIns.Key);
    }

    [Fact]
    public void ListsTheInstalledApps()
    {
        var apps = _client.GetAppList(out var message).result[0];

        Assert.Equal("Success getting App List", message);
        Assert.Equal(new[] { "News", "Weather", "Music" }, apps.Select(app => app.title));
        Assert.Equal("com.example.weather", apps[1].uri);
        Assert.Equal("http://127.0.0.1/icons/music.png", apps[2].icon);
    }

    [Fact]
    public void LaunchesAnAppThenClosesAll()
    {
        Assert.True(_client.SetActiveApp("com.example.music", out var message), message);
        Assert.Equal("com.example.music", _standIns.Tv.ActiveApp);

        // Terminating must clear the app just launched, which leaves the shared TV with no active
        // app for the other tests.
        Assert.True(_client.TerminateApps(out message), message);
        Assert.Null(_standIns.Tv.ActiveApp);
    }

    [Fact]
    public void ReportsTheTvsRefusals()
    {
        Assert.False(_client.SetActiveApp("com.example.unknown", out var message));
        Assert.Contains("Error Code: 3. Description: Illegal Argument: no app has the uri com.example.unknown", message);

        var wrongKey = new SonyHttpClient("127.0.0.1", _standIns.TvPort, "wrong");
        // With the wrong key, GetAppList returns null rather than an empty list, so its result
        // must be checked before result[0] is read.
        Assert.Null(wrongKey.GetAppList(out message));
        Assert.Contains("Failed to get App List", message);
    }

    [Fact]
    public void RejectsAReplyToAnotherRequest()
    {
        var port = StandIns.FreePort();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        // Answers only the first request, whatever it is, with id 99, then serves nothing more;
        // the listener is disposed when the test ends.
        Task.Run(() =>
        {
            var context = listener.GetContext();
            context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("{\"result\":[],\"id\":99}"));
            context.Response.Close();
        });

        Assert.False(new SonyHttpClient("127.0.0.1", port, StandIns.Key).TerminateApps(out var message));
        Assert.Contains("response ID doesnt match request ID", message);
    }

    [Fact]
    public void TheLicenceServiceRefuses()
    {
        var checker = new LicenceChecker(new LicenceOptions { ModuleName = "SonyTv" });

        // CheckLicence prints the service's refusal, which Printed collects; the outcome itself is
        // read afterwards through GetLicenceState.
        var printed = StandIns.Printed(() => checker.CheckLicence("any key"));

        Assert.False(checker.GetLicenceState());
        Assert.Contains("the stand-in licence service grants no licence", printed);
    }
}
