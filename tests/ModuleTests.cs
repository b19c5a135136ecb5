using System.Threading;
using Xunit;

/// <summary>The module, started as the example starts it, against the stand-ins.</summary>
public class ModuleTests : IClassFixture<StandIns>
{
    private readonly StandIns _standIns;

    public ModuleTests(StandIns standIns)
    {
        _standIns = standIns;
    }

    [Fact]
    public void RefusesCommandsWhileUnlicensed()
    {
        var module = Example.Start("127.0.0.1", _standIns.TvPort.ToString(), "any key", StandIns.Key);

        var printed = StandIns.Printed(() => Example.Raise(module, "getapps"));

        Assert.Equal(0, module.m_DigitalOutputList[0].Value); // ISREGISTERED
        Assert.Equal(0, module.m_AnalogOutputList[0].Value); // APPCOUNT#
        Assert.Contains("GetApps: Not sending command - Licence is invalid", printed);
        Assert.DoesNotContain("TV:", printed);
    }

    [Fact]
    public void ReportsEachResult()
    {
        var module = Example.Start("127.0.0.1", _standIns.TvPort.ToString(), "any key", StandIns.Key);
        var ok = module.m_DigitalOutputList[1];
        var failed = module.m_DigitalOutputList[2];

        module.ONCOMMANDRESULT("Success Setting App", 1);
        Assert.Equal(1, ok.Value);
        Assert.Equal(0, failed.Value);
        Assert.Equal("Success Setting App", module.m_StringOutputList[1].Value); // REQUESTFEEDBACK$
        Assert.True(SpinWait.SpinUntil(() => ok.Value == 0, 5000));

        module.ONCOMMANDRESULT("Failed to set app", 0);
        Assert.Equal(0, ok.Value);
        Assert.Equal(1, failed.Value);
        Assert.Equal("Failed to set app", module.m_StringOutputList[1].Value);
        Assert.True(SpinWait.SpinUntil(() => failed.Value == 0, 5000));
    }
}
