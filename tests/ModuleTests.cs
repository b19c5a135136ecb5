/*
 * Starts the module afresh for every test, since xUnit builds the test class anew each time, while
 * the StandIns fixture and its TV are shared by all of them. Each test raises a command or calls a
 * module handler, then reads outputs from the public join dictionaries and scans the console text
 * that StandIns.Printed returns for the action. Output keys are join numbers: digital 0 is
 * ISREGISTERED, analog 0 is APPCOUNT#, serial 1 is REQUESTFEEDBACK$ and serial n+1 is
 * APPTITLE$[n].
 */
using System.Linq;
using System.Reflection;
using System.Threading;
using SonyTv.ApiResponses;
using UserModule_SONY_TV_APP_LAUNCHER__ZENVATIX__V3_0;
using Xunit;

/// <summary>The module, started as the example starts it, against the stand-ins.</summary>
public class ModuleTests : IClassFixture<StandIns>
{
    private readonly UserModuleClass_SONY_TV_APP_LAUNCHER__ZENVATIX__V3_0 _module;

    public ModuleTests(StandIns standIns)
    {
        _module = Example.Start("127.0.0.1", standIns.TvPort.ToString(), "any key", StandIns.Key);
    }

    [Fact]
    public void RefusesCommandsWhileUnlicensed()
    {
        var printed = StandIns.Printed(() => Example.Raise(_module, "getapps"));

        Assert.Equal(0, _module.m_DigitalOutputList[0].Value); // ISREGISTERED
        Assert.Equal(0, _module.m_AnalogOutputList[0].Value); // APPCOUNT#
        Assert.Contains("GetApps: Not sending command - Licence is invalid", printed);
        Assert.DoesNotContain("TV:", printed);
    }

    [Fact]
    public void ListsNoMoreAppsThanItHasOutputsFor()
    {
        // The list a licensed GetApps leaves behind, as the TV's 51 apps.
        var tv = typeof(UserModuleClass_SONY_TV_APP_LAUNCHER__ZENVATIX__V3_0)
            .GetField("G_TV", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_module);
        // Fifty-one apps is one more than the module has title outputs for, so APPCOUNT# must stop
        // at 50 and title 51 must go nowhere.
        var apps = Enumerable.Range(1, 51).Select(n => new Application { title = $"App {n}", uri = $"com.example.app{n}" }).ToList();
        tv.GetType().GetField("apps", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tv, apps);

        var printed = StandIns.Printed(() => Example.Raise(_module, "getapps"));

        Assert.Equal(50, _module.m_AnalogOutputList[0].Value); // APPCOUNT#
        Assert.Equal("App 50", _module.m_StringOutputList[51].Value); // APPTITLE$[50]
        // "Module handler failed" is what SplusObject.ObjectCatchHandler prints, so its absence
        // shows that no exception reached the module's catch handler while the titles were filled.
        Assert.DoesNotContain("Module handler failed", printed);
    }

    [Fact]
    public void ReportsEachResult()
    {
        var ok = _module.m_DigitalOutputList[1];
        var failed = _module.m_DigitalOutputList[2];

        _module.ONCOMMANDRESULT("Success Setting App", 1);
        Assert.Equal(1, ok.Value);
        Assert.Equal(0, failed.Value);
        Assert.Equal("Success Setting App", _module.m_StringOutputList[1].Value); // REQUESTFEEDBACK$
        // Pulse lowers the output after a delay on a pool thread, so the test polls for up to 5 s;
        // waiting here also ensures the second half starts with ok back at 0.
        Assert.True(SpinWait.SpinUntil(() => ok.Value == 0, 5000));

        _module.ONCOMMANDRESULT("Failed to set app", 0);
        Assert.Equal(0, ok.Value);
        Assert.Equal(1, failed.Value);
        Assert.Equal("Failed to set app", _module.m_StringOutputList[1].Value);
        Assert.True(SpinWait.SpinUntil(() => failed.Value == 0, 5000));
    }
}
