// The host's part for the module, as a control processor's program does it, and no more.
// Usage: dotnet run --project example -- <TVADDRESS> <TVPORT> <OFFLINEKEY> <PRESHAREDKEY>
// then one line per input: getapps, setapp N, customuri TEXT or terminateapps.
using System;
using Crestron.Logos.SplusLibrary;
using Crestron.Logos.SplusObjects;
using UserModule_SONY_TV_APP_LAUNCHER__ZENVATIX__V3_0;

public static class Example
{
    public static void Main(string[] args)
    {
        var module = Start(args[0], args[1], args[2], args[3]);
        string line;
        while ((line = Console.ReadLine()) != null)
            Raise(module, line);
    }

    public static UserModuleClass_SONY_TV_APP_LAUNCHER__ZENVATIX__V3_0 Start(string address, string port, string licence, string psk)
    {
        var module = new UserModuleClass_SONY_TV_APP_LAUNCHER__ZENVATIX__V3_0("SonyTv", "1", CrestronStringEncoding.eEncodingASCII);
        module.LogosSplusInitialize();
        module.SetParameter(10, address); // TVADDRESS
        module.SetParameter(11, port); // TVPORT
        module.SetParameter(12, licence); // OFFLINEKEY
        module.SetParameter(13, psk); // PRESHAREDKEY
        module.LogosSimplSharpInitialize();
        module.FunctionMain(null);
        return module;
    }

    public static void Raise(SplusObject module, string line)
    {
        var words = line.Trim().Split(' ', 2);
        switch (words[0])
        {
            case "getapps":
                module.PushDigitalInput(1); // GETAPPS
                break;
            case "setapp" when words.Length > 1 && uint.TryParse(words[1], out var n) && n >= 1 && n <= 50:
                module.PushDigitalInput(1 + n); // SETAPP[n], joins 2 to 51
                break;
            case "customuri" when words.Length > 1:
                module.ChangeStringInput(0, words[1]); // SETCUSTOMAPPURI$
                break;
            case "terminateapps":
                module.PushDigitalInput(0); // TERMINATEAPPS
                break;
            default:
                Console.WriteLine("Type getapps, setapp N (1 to 50), customuri TEXT or terminateapps");
                break;
        }
    }
}
