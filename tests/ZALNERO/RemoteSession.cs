// The tests play the library's caller: device interfaces, a device, proxies built on the client's
// own method ids, and a client and server joined by the stand-in link.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml;
using RemoteControlExample;
using Stubs;
using ZALNERO.Common.InterfaceRemoteControl;
using ZALNERO.Common.StandardCommunication;

namespace ZALNERO.Tests
{
    /// <summary>
    /// One delegate per payload kind (int, string and list), so the event test covers each over the
    /// link.
    /// </summary>
    public delegate void ValueChangedDelegate(int value);
    public delegate void TextChangedDelegate(string text);
    public delegate void ListChangedDelegate(IList<int> values);

    /// <summary>
    /// Point and Named are plain value types, used to check that struct fields, including a string
    /// field, survive the round trip.
    /// </summary>
    public struct Point
    {
        public int X;
        public int Y;
    }

    public struct Named
    {
        public string Name;
        public int Id;
    }

    /// <summary>
    /// Each member exercises one kind of call or value the remote layer must carry, from plain ints
    /// to ref, Stream, arrays, enums, structs, XML, exceptions and events.
    /// </summary>
    public interface ITestDevice
    {
        int Add(int a, int b);
        string Name { get; }
        int Length(string text);
        string Echo(string text);
        void Increment(ref int value);
        void Fill(Stream stream);
        int Size(Stream stream);
        bool[] IsUpper(char[] letters);
        int[] Reverse(int[] values);
        string Join(string[] parts);
        PcControlMode Next(PcControlMode mode);
        Point Swap(Point point);
        int IdOf(Named named);
        Guid EchoGuid(Guid value);
        Version EchoVersion(Version value);
        XmlDocument EchoDocument(XmlDocument value);
        XmlElement EchoElement(XmlElement value);
        int Divide(int a, int b);
        void Wait(string reason);
        event ValueChangedDelegate ValueChanged;
        event TextChangedDelegate TextChanged;
        event ListChangedDelegate ListChanged;
    }

    /// <summary>
    /// The server's types never include IOldDevice, so calls to Old reach TestRoot's
    /// backwards-compatible handler.
    /// </summary>
    public interface IOldDevice
    {
        int Old(int value);
    }

    /// <summary>
    /// The object behind ITestDevice on the device side. Disposed and HasHandlers let tests see
    /// what surprise removal did to it.
    /// </summary>
    public class TestDevice : ITestDevice, IDisposable
    {
        public bool Disposed;
        public int Add(int a, int b) { return a + b; }
        public string Name { get { return new string('n', 100); } }
        public int Length(string text) { return text.Length; }
        public string Echo(string text) { return text + "!"; }
        public void Increment(ref int value) { value++; }
        public void Fill(Stream stream) { stream.Write(new byte[] {1, 2, 3}, 0, 3); }
        public int Size(Stream stream) { return (int) stream.Length; }
        public bool[] IsUpper(char[] letters) { return letters.Select(char.IsUpper).ToArray(); }
        public int[] Reverse(int[] values) { return Enumerable.Reverse(values).ToArray(); }
        public string Join(string[] parts) { return string.Join("+", parts); }
        /// <summary>
        /// Adds one to the enum's underlying value, whatever member that turns out to be.
        /// </summary>
        public PcControlMode Next(PcControlMode mode) { return mode + 1; }
        public Point Swap(Point point) { return new Point {X = point.Y, Y = point.X}; }
        public int IdOf(Named named) { return named.Id; }
        public Guid EchoGuid(Guid value) { return value; }
        public Version EchoVersion(Version value) { return value; }
        public XmlDocument EchoDocument(XmlDocument value) { return value; }
        public XmlElement EchoElement(XmlElement value) { return value; }
        public int Divide(int a, int b) { return a / b; }
        /// <summary>
        /// Always throws, so tests can check how an exception crosses to the client.
        /// </summary>
        public void Wait(string reason) { throw new TimeoutException(reason); }
        public event ValueChangedDelegate ValueChanged;
        public event TextChangedDelegate TextChanged;
        public event ListChangedDelegate ListChanged;
        /// <summary>
        /// The three events fire in this order, each only when it has handlers. The list is the
        /// value and the value plus one, so 7 gives {7, 8}.
        /// </summary>
        public void Raise(int value, string text) { ValueChanged?.Invoke(value); TextChanged?.Invoke(text); ListChanged?.Invoke(new[] {value, value + 1}); }
        /// <summary>
        /// Only ValueChanged and TextChanged are checked here, not ListChanged.
        /// </summary>
        public bool HasHandlers { get { return ValueChanged != null || TextChanged != null; } }
        public void Dispose() { Disposed = true; }
    }

    public class TestRoot : IMasterInterface, IBackwardsCompatibleHandler
    {
        public readonly TestDevice Device = new TestDevice();
        public PcControlMode Mode;
        /// <summary>
        /// The cast goes through object so it compiles for any T. Every T gets the single
        /// TestDevice, and a T it doesn't implement throws InvalidCastException.
        /// </summary>
        public T GetInterface<T>() { return (T) (object) Device; }
        /// <summary>
        /// The mode is recorded for tests to read from Root.Mode, and the call always reports
        /// success.
        /// </summary>
        public bool SetPcControlledMode(PcControlMode mode) { Mode = mode; return true; }

        private static readonly MethodInfo OldMethod = typeof (IOldDevice).GetMethod("Old");
        /// <summary>
        /// Only this one name counts as known, written in the same form as TestClient.MethodId
        /// keys. The three members below ignore the name and describe or run Old, returning the
        /// parameter times 10.
        /// </summary>
        public bool HasMethod(string name) { return name == "ZALNERO.Tests.IOldDevice.Old Int32"; }
        public MethodInfo GetMethodSignature(string name) { return OldMethod; }
        public Type[] GetParameterTypes(string name) { return new[] {typeof (int)}; }
        public object CallMethod(string name, object mainObject, object[] parameters) { return (int) parameters[0] * 10; }
    }

    /// <summary>
    /// Opens the base client's method id table and per-method command table to the tests.
    /// </summary>
    public class TestClient : InterfaceCommClient
    {
        public TestClient(IRemoteControl remoteControl) : base(remoteControl) { }

        public Dictionary<string, int> MethodIds { get { return methodIds; } }

        /// <summary>
        /// Rebuilds the table key: GetName of the declaring type, a dot, the method name, and a
        /// space before each parameter type name, so Add's key ends with ".Add Int32 Int32". A
        /// method missing from the table throws KeyNotFoundException.
        /// </summary>
        public int MethodId(MethodInfo method)
        {
            return methodIds[GetName(method.DeclaringType) + "." + method.Name +
                             string.Concat(method.GetParameters().Select(p => " " + p.ParameterType.Name))];
        }

        public Command Transport(string methodName)
        {
            // Only ITestDevice methods can be looked up here, by their plain name.
            return methodCommand[MethodId(typeof (ITestDevice).GetMethod(methodName))];
        }

        public void Save(Stream data) { SaveKnownIds(data); }
    }

    /// <summary>
    /// A proxy for any device interface: each call goes to CallMethod with the method's id.
    /// </summary>
    public class MethodProxy : RealProxy
    {
        /// <summary>
        /// The generic three-parameter CallMethod of the base client, looked up once so Invoke can
        /// close it over each method's return type.
        /// </summary>
        private static readonly MethodInfo CallMethod = typeof (InterfaceCommClient).GetMethods()
            .Single(m => m.Name == "CallMethod" && m.IsGenericMethodDefinition && m.GetParameters().Length == 3);
        private readonly TestClient client;
        public readonly int Id;

        public MethodProxy(TestClient client, int id, Type type) : base(type)
        {
            this.client = client;
            Id = id;
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage) msg;
            var method = (MethodInfo) call.MethodBase;
            var args = call.Args;
            // Calls declared on object never leave the process. They run against this RealProxy,
            // except Equals.
            if (method.DeclaringType == typeof (object))
            {
                // A proxy is a dictionary key on the client: it is equal to itself alone.
                var local = method.Name == "Equals" ? ReferenceEquals(args[0], GetTransparentProxy()) : method.Invoke(this, args);
                return new ReturnMessage(local, null, 0, call.LogicalCallContext, call);
            }
            // CallMethod<T> can't be closed over void, so void methods use object and their result
            // is ignored.
            var resultType = method.ReturnType == typeof (void) ? typeof (object) : method.ReturnType;
            try
            {
                // The same args array goes to CallMethod and then into the ReturnMessage, which is
                // how a changed ref value, such as Increment's, reaches the caller.
                var result = CallMethod.MakeGenericMethod(resultType).Invoke(client, new object[] {Id, client.MethodId(method), args});
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps what CallMethod throws. Passing the inner exception lets the
                // caller see the device's own exception type.
                return new ReturnMessage(e.InnerException, call);
            }
        }
    }

    public class TestRemoteControl : RemoteControl
    {
        public TestRemoteControl(IStandardCommunication communication, Type[] types) : base(communication, types) { }

        public override object CreateRemoteObject(int id, Type type)
        {
            // The master interface keeps the base implementation, and every other remote object
            // becomes a MethodProxy. Client must already be a TestClient by the time this runs.
            if (type == typeof (IMasterInterface)) return base.CreateRemoteObject(id, type);
            return new MethodProxy((TestClient) Client, id, type).GetTransparentProxy();
        }
    }

    /// <summary>
    /// Counts the commands the client sends, by command code.
    /// </summary>
    public class CountingCommunication : IStandardCommunication
    {
        private readonly IStandardCommunication inner;
        /// <summary>
        /// Keyed by raw command code, and Count gives 0 for a code never sent.
        /// </summary>
        public readonly Dictionary<ushort, int> Sent = new Dictionary<ushort, int>();

        public CountingCommunication(IStandardCommunication inner) { this.inner = inner; }

        public int Count(Command command)
        {
            int count;
            return Sent.TryGetValue((ushort) command, out count) ? count : 0;
        }

        private void Add(ushort command) { Sent[command] = Count((Command) command) + 1; }
        /// <summary>
        /// Only the three SendCommand overloads are counted. Every other member passes straight
        /// through to the wrapped communication.
        /// </summary>
        public void SendCommand(ushort command, ref Parameters parameters) { Add(command); inner.SendCommand(command, ref parameters); }
        public void SendCommand(ushort command, ref Parameters parameters, Stream outputData) { Add(command); inner.SendCommand(command, ref parameters, outputData); }
        public void SendCommand(ushort command, ref Parameters parameters, Stream inputData, int length) { Add(command); inner.SendCommand(command, ref parameters, inputData, length); }
        public void SetEventReceiver(ushort command, CommandReceiver receiver) { inner.SetEventReceiver(command, receiver); }
        public void SetEventReceiver(ushort command, EventReceiver receiver) { inner.SetEventReceiver(command, receiver); }
        public UnknownEventReceiver UnknownEvent { get { return inner.UnknownEvent; } set { inner.UnknownEvent = value; } }
        public event SurpriseRemovedDelegate SurpriseRemoved { add { inner.SurpriseRemoved += value; } remove { inner.SurpriseRemoved -= value; } }
        public bool Connected { get { return inner.Connected; } }
        public int DataInSize { get { return inner.DataInSize; } }
        public int DataOutSize { get { return inner.DataOutSize; } }
    }

    /// <summary>
    /// A server with a TestRoot on the device side and a client on the PC side, connected.
    /// </summary>
    public class RemoteSession
    {
        /// <summary>
        /// TimeoutException is listed beside the device interface, which is what lets the exception
        /// test get it back with its own message.
        /// </summary>
        public static readonly Type[] DefaultTypes = {typeof (ITestDevice), typeof (TimeoutException)};
        public readonly DeviceLink Link;
        public readonly CountingCommunication PcSide;
        public readonly InterfaceCommServer Server;
        public readonly TestClient Client;
        public readonly TestRoot Root = new TestRoot();

        /// <summary>
        /// dataSize sets the link's transfer size. clientTypes and serverTypes default to
        /// DefaultTypes, and knownIds, when given, seeds the client's method ids.
        /// </summary>
        public RemoteSession(int dataSize = 512, Type[] clientTypes = null, Type[] serverTypes = null, Stream knownIds = null)
        {
            Link = new DeviceLink(dataSize);
            // The control and the server need each other, so Server is assigned after the server
            // is built. pcControl and Client are joined the same way below.
            var deviceControl = new RemoteControl(Link.Device, serverTypes ?? DefaultTypes);
            Server = new InterfaceCommServer(deviceControl);
            deviceControl.Server = Server;
            Server.SetRootObject(Root);

            // Wrapping the PC side lets tests count the commands the client sends.
            PcSide = new CountingCommunication(Link.Pc);
            var pcControl = new TestRemoteControl(PcSide, clientTypes ?? DefaultTypes);
            if (knownIds != null) pcControl.KnownIds = knownIds;
            Client = new TestClient(pcControl);
            pcControl.Client = Client;

            // The constructor finishes with both ends connected, so a new session is ready for
            // calls. The surprise removal test calls Client.Connected again by hand after cleanup.
            Server.Connected();
            Client.Connected();
        }

        public ITestDevice GetDevice()
        {
            // The root is asked again on each call, so after a reconnect this returns a proxy
            // under the device's current id.
            return Client.GetRootObject().GetInterface<ITestDevice>();
        }
    }
}
