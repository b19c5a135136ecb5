// Stand-in for Crestron's SIMPL# library (Crestron.SimplSharp), which only a control processor
// has: the members this project calls, writing to the console and handing on to .NET's threading.
using System;
using System.Threading;

namespace Crestron.SimplSharp
{
    public class SimplSharpString
    {
        private readonly string _value;

        private SimplSharpString(string value) { _value = value; }

        public static implicit operator SimplSharpString(string value) => new SimplSharpString(value);
        public static implicit operator string(SimplSharpString value) => value?._value;

        public override string ToString() => _value;
    }

    public static class ErrorLog
    {
        public static void Notice(string message) => Console.WriteLine("Notice: " + message);
        public static void Warn(string message) => Console.WriteLine("Warning: " + message);
        public static void Error(string message) => Console.WriteLine("Error: " + message);
    }

    public static class CrestronConsole
    {
        public static void PrintLine(string message) => Console.WriteLine(message);
    }

    /// <summary>
    /// Empty in this stub, whereas Crestron's CCriticalSection provides Enter, TryEnter and Leave
    /// for locking.
    /// </summary>
    public class CCriticalSection
    {
    }

    public class CEvent
    {
        private readonly AutoResetEvent _event = new AutoResetEvent(false);

        public void Close() => _event.Dispose();
        public bool Reset() => _event.Reset();
        public bool Set() => _event.Set();
        public bool Wait(int timeOutInMs) => _event.WaitOne(timeOutInMs);
    }

    public class CMutex
    {
        private readonly Mutex _mutex = new Mutex();

        public void Close() => _mutex.Dispose();
        public void ReleaseMutex() => _mutex.ReleaseMutex();
        public bool WaitForMutex() => _mutex.WaitOne();
    }
}
