// Stand-in for Crestron's SIMPL+ runtime (Crestron.Logos.SplusObjects and SplusLibrary), which only
// a control processor has: the members a compiled module calls, plus what a host needs to drive
// one: setting a parameter, pushing a digital input, changing a serial input and reading each
// output. Every output change is printed to the console with its join number. Handlers run on the
// caller's thread.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Crestron.Logos.SplusLibrary;
using Crestron.Logos.SplusObjects;
using Crestron.SimplSharp;

namespace Crestron.Logos.SplusObjects
{
    public class SplusExecutionContext
    {
        public int SourceCodeLine { get; set; }
    }

    public class SignalEventArgs : EventArgs
    {
        public SignalEventArgs(int arrayIndex) { ArrayIndex = arrayIndex; }

        internal int ArrayIndex { get; }
    }

    public class InputChangeHandlerWrapper
    {
        internal readonly Func<object, object> Handler;

        public InputChangeHandlerWrapper(Func<object, object> handler, bool option) { Handler = handler; }
    }

    public abstract class SplusObject
    {
        public readonly Dictionary<uint, DigitalInput> m_DigitalInputList = new Dictionary<uint, DigitalInput>();
        public readonly Dictionary<uint, StringInput> m_StringInputList = new Dictionary<uint, StringInput>();
        public readonly Dictionary<uint, DigitalOutput> m_DigitalOutputList = new Dictionary<uint, DigitalOutput>();
        public readonly Dictionary<uint, AnalogOutput> m_AnalogOutputList = new Dictionary<uint, AnalogOutput>();
        public readonly Dictionary<uint, StringOutput> m_StringOutputList = new Dictionary<uint, StringOutput>();
        public readonly Dictionary<uint, Parameter> m_ParameterList = new Dictionary<uint, Parameter>();

        protected SplusObject(string instanceName, string referenceId, CrestronStringEncoding encoding) { }

        public SplusStructureBase NVRAM { get; set; }

        public abstract void LogosSplusInitialize();
        public abstract void LogosSimplSharpInitialize();
        public abstract object FunctionMain(object obj);

        // The host's part.
        public void SetParameter(uint join, string value) => m_ParameterList[join].Set(value);
        public void PushDigitalInput(uint join) => m_DigitalInputList[join].Raise();
        public void ChangeStringInput(uint join, string value) => m_StringInputList[join].Change(value);

        protected SplusExecutionContext SplusThreadStartCode(SignalEventArgs e) => new SplusExecutionContext();
        protected SplusExecutionContext SplusSimplSharpDelegateThreadStartCode() => new SplusExecutionContext();
        protected SplusExecutionContext SplusFunctionMainStartCode() => new SplusExecutionContext();

        /// <summary>This host sets every parameter before it calls FunctionMain, so nothing is left to wait for.</summary>
        protected void WaitForInitializationComplete() { }

        protected void ObjectCatchHandler(Exception e) => ErrorLog.Error($"Module handler failed: {e}");
        protected void ObjectFinallyHandler(object eventInfo = null) { }
    }

    public abstract class Parameter
    {
        internal abstract void Set(string value);
    }

    public class StringParameter : Parameter
    {
        private string _value = "";

        public StringParameter(uint join, SplusObject owner) { }

        internal override void Set(string value) => _value = value;
        public SimplSharpString ToSimplSharpString() => _value;
    }

    public class UShortParameter : Parameter
    {
        public UShortParameter(uint join, SplusObject owner) { }

        public ushort Value { get; private set; }
        /// <summary>
        /// Text that is not a whole number from 0 to 65535 makes ushort.Parse throw, so
        /// SetParameter fails instead of storing a value.
        /// </summary>
        internal override void Set(string value) => Value = ushort.Parse(value);
    }

    public class DigitalInput
    {
        private readonly int _arrayIndex;

        public DigitalInput(uint join, SplusObject owner) : this(join, join, owner) { }
        public DigitalInput(uint join, uint arrayBase, SplusObject owner) { _arrayIndex = (int)(join - arrayBase) + 1; }

        /// <summary>
        /// Only push handlers exist in this stub, whereas Crestron's DigitalInput also keeps
        /// release and change handler lists.
        /// </summary>
        public List<InputChangeHandlerWrapper> OnDigitalPush { get; } = new List<InputChangeHandlerWrapper>();

        internal void Raise() => OnDigitalPush.ForEach(h => h.Handler(new SignalEventArgs(_arrayIndex)));
    }

    public class StringInput
    {
        private readonly CrestronString _value;

        public StringInput(uint join, int maxLength, SplusObject owner)
        {
            _value = new CrestronString(CrestronStringEncoding.eEncodingASCII, maxLength, owner);
        }

        public List<InputChangeHandlerWrapper> OnSerialChange { get; } = new List<InputChangeHandlerWrapper>();

        internal void Change(string value)
        {
            _value.UpdateValue(value);
            OnSerialChange.ForEach(h => h.Handler(new SignalEventArgs(1)));
        }

        public override string ToString() => _value.ToString();
    }

    public abstract class Output<T>
    {
        private readonly string _kind;
        private readonly uint _join;
        private T _value;

        protected Output(string kind, uint join) { _kind = kind; _join = join; }

        public T Value
        {
            get => _value;
            set { _value = value; Console.WriteLine($"{_kind} output {_join} = {value}"); }
        }
    }

    public class DigitalOutput : Output<ushort>
    {
        public DigitalOutput(uint join, SplusObject owner) : base("digital", join) { }
    }

    public class AnalogOutput : Output<ushort>
    {
        public AnalogOutput(uint join, SplusObject owner) : base("analog", join) { }
    }

    public class StringOutput : Output<string>
    {
        public StringOutput(uint join, SplusObject owner) : base("serial", join) { }

        public void UpdateValue(string value) => Value = value;
        public void UpdateValue(CrestronString value) => Value = value.ToString();
    }

    /// <summary>A block of signals indexed from 1, as SIMPL+ arrays are.</summary>
    public class InOutArray<T>
    {
        private readonly T[] _items;

        public InOutArray(int size, SplusObject owner) { _items = new T[size]; }

        public T this[long index]
        {
            get => _items[index - 1];
            set => _items[index - 1] = value;
        }
    }

    public class SocketInfo
    {
        public SocketInfo(int socketCount, SplusObject owner) { }

        public bool ResolveHostName { get; set; }
    }

    public static class InitialParametersClass
    {
        public static bool ResolveHostName { get; set; }
    }

    public class SplusStructAttribute : Attribute
    {
        public SplusStructAttribute(int id, bool first, bool second) { }
    }

    public class SplusStructureBase
    {
        public SplusStructureBase(SplusObject owner) { }

        public void PopulateCustomAttributeList(bool value) { }
    }
}

namespace Crestron.Logos.SplusLibrary
{
    public enum CrestronStringEncoding { eEncodingASCII }

    /// <summary>A string buffer of fixed size: a longer value is cut to fit.</summary>
    public class CrestronString
    {
        private readonly int _maxLength;
        private string _value = "";

        public CrestronString(CrestronStringEncoding encoding, int maxLength, SplusObject owner) { _maxLength = maxLength; }

        public void UpdateValue(string value) => _value = value.Length > _maxLength ? value.Substring(0, _maxLength) : value;
        public override string ToString() => _value;
    }

    public static class Functions
    {
        public static bool TestForTrue(int value) => value != 0;
        public static int BoolToInt(bool value) => value ? 1 : 0;

        /// <summary>Raises the output, and lowers it again after the given hundredths of a second.</summary>
        public static void Pulse(int hundredths, DigitalOutput output)
        {
            output.Value = 1;
            Task.Delay(hundredths * 10).ContinueWith(_ => output.Value = 0);
        }

        /// <summary>The 1-based position, within its array, of the input that raised the event.</summary>
        public static int GetLastModifiedArrayIndex(SignalEventArgs e) => e.ArrayIndex;
    }
}

namespace Amib.Threading.Internal
{
    // Holds the namespace that the module imports and uses nothing from.
    internal class NamespaceHolder { }
}
