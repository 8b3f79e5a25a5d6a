/*
 * Exercises the remote-control client and server through RemoteSession, which joins both ends over
 * a DeviceLink and has a TestRoot as the device's root object. Most tests call the device through
 * the proxy that GetDevice returns, then check the result on the client or inspect session.Root
 * directly. Other tests look into the client's method ids and transport choice, save and reload
 * those ids, and drive surprise removal. Each test builds its own session, so no state is carried
 * between them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Xml;
using Xunit;
using ZALNERO.Common.InterfaceRemoteControl;
using ZALNERO.Common.StandardCommunication;

namespace ZALNERO.Tests
{
    public class RemoteControlTests
    {
        [Fact]
        public void ConnectGivesTheRootObjectOfTheDevice()
        {
            var session = new RemoteSession();

            var root = session.Client.GetRootObject();

            Assert.True(root.SetPcControlledMode(PcControlMode.CompleteControl));
            Assert.Equal(PcControlMode.CompleteControl, session.Root.Mode);
        }

        [Theory]
        [InlineData(512)]
        [InlineData(16)]
        public void RemoteCallsBringBackResultsOverEachTransport(int dataSize)
        {
            var device = new RemoteSession(dataSize).GetDevice();

            Assert.Equal(5, device.Add(2, 3));
            Assert.Equal(new string('n', 100), device.Name);
            Assert.Equal(70, device.Length(new string('x', 70)));
            Assert.Equal(new string('e', 90) + "!", device.Echo(new string('e', 90)));
        }

        [Fact]
        public void RefAndStreamParametersComeBack()
        {
            var device = new RemoteSession().GetDevice();
            var value = 41;
            var stream = new MemoryStream();

            device.Increment(ref value);
            device.Fill(stream);

            Assert.Equal(42, value);
            Assert.Equal(new byte[] {1, 2, 3}, stream.ToArray());
            // A stream the device leaves untouched sends nothing back, and the result after it is read intact.
            Assert.Equal(5, device.Size(new MemoryStream(new byte[] {1, 2, 3, 4, 5})));
        }

        [Fact]
        public void ValuesOfEveryKindArriveIntact()
        {
            var device = new RemoteSession().GetDevice();
            var guid = Guid.NewGuid();
            var document = new XmlDocument();
            document.LoadXml("<a><b c=\"d\">e</b></a>");

            Assert.Equal(new[] {3, 2, 1}, device.Reverse(new[] {1, 2, 3}));
            Assert.Equal("x+y", device.Join(new[] {"x", "y"}));
            // The null element arrives as null, and string.Join writes it as empty text, which
            // gives two plus signs.
            Assert.Equal("x++y", device.Join(new[] {"x", null, "y"}));
            Assert.Equal(new[] {true, false, true}, device.IsUpper("AbC".ToCharArray()));
            // Next adds one to the enum value, so this relies on MonitorMode following
            // CompleteControl in PcControlMode.
            Assert.Equal(PcControlMode.MonitorMode, device.Next(PcControlMode.CompleteControl));
            var swapped = device.Swap(new Point {X = 1, Y = 2});
            Assert.Equal(2, swapped.X);
            Assert.Equal(1, swapped.Y);
            Assert.Equal(4, device.IdOf(new Named {Name = "n", Id = 4}));
            Assert.Equal(guid, device.EchoGuid(guid));
            Assert.Equal(new Version(1, 2, 3), device.EchoVersion(new Version(1, 2, 3)));
            Assert.Equal(document.OuterXml, device.EchoDocument(document).OuterXml);
            Assert.Equal("<b c=\"d\">e</b>", device.EchoElement((XmlElement) document.DocumentElement.FirstChild).OuterXml);
        }

        [Fact]
        public void DeviceExceptionIsThrownOnTheClientWithItsMessage()
        {
            var device = new RemoteSession().GetDevice();

            // TimeoutException is among the session's registered types and comes back with its
            // exact message. DivideByZeroException is not registered, so the test only checks that
            // the usual message is contained.
            var known = Assert.Throws<TimeoutException>(() => device.Wait("too slow"));
            var unknown = Assert.Throws<DivideByZeroException>(() => device.Divide(1, 0));

            Assert.Equal("too slow", known.Message);
            Assert.Contains(new DivideByZeroException().Message, unknown.Message);
        }

        [Fact]
        public void DeviceEventsRunTheClientsHandlersUntilRemoved()
        {
            var session = new RemoteSession();
            var device = session.GetDevice();
            int? value = null;
            string text = null;
            IList<int> list = null;
            ValueChangedDelegate valueHandler = v => value = v;
            device.ValueChanged += valueHandler;
            device.TextChanged += t => text = t;
            device.ListChanged += l => list = l;

            // Raise fires on the server's TestDevice directly. The asserts follow at once, so the
            // client handlers are expected to have run by the time Raise returns.
            session.Root.Device.Raise(7, "large payload");
            Assert.Equal(7, value);
            Assert.Equal("large payload", text);
            Assert.Equal(new[] {7, 8}, list);

            // Removing one handler leaves the others in place, as the TextChanged update below
            // shows.
            device.ValueChanged -= valueHandler;
            value = null;
            session.Root.Device.Raise(8, "again");
            Assert.Null(value);
            Assert.Equal("again", text);
        }

        [Fact]
        public void SurpriseRemovalResetsTheServerAndCleanUpInvalidatesTheClient()
        {
            var session = new RemoteSession();
            var device = session.GetDevice();
            device.ValueChanged += v => { };
            session.Client.GetRootObject().SetPcControlledMode(PcControlMode.CompleteControl);
            var invalidated = false;
            session.Client.ObjectsInvalid += () => invalidated = true;

            // Surprise removal is expected to make the server drop the device's handlers, dispose
            // the device and reset the mode. CleanUp on the client then raises ObjectsInvalid.
            session.Link.SurpriseRemove();
            session.Client.CleanUp();

            Assert.False(session.Root.Device.HasHandlers);
            Assert.True(session.Root.Device.Disposed);
            Assert.Equal(PcControlMode.None, session.Root.Mode);
            Assert.True(invalidated);
            // The device object is handed out under the first free id again.
            session.Client.Connected();
            // MethodProxy.Id is the object id this proxy was created with.
            Assert.Equal(3, ((MethodProxy) RemotingServices.GetRealProxy(session.GetDevice())).Id);
        }

        [Fact]
        public void SavedKnownIdsGiveTheSameMethodIdsInAnotherTypeOrder()
        {
            var saved = new MemoryStream();
            // Save writes the client's known ids. A client given them back as knownIds, with the
            // types in another order, reproduces the same ids, while the same reordering without
            // them gives different ids.
            new RemoteSession(clientTypes: new[] {typeof (ITestDevice), typeof (IOldDevice)}).Client.Save(saved);
            var reordered = new[] {typeof (IOldDevice), typeof (ITestDevice)};

            var original = new RemoteSession(clientTypes: new[] {typeof (ITestDevice), typeof (IOldDevice)}).Client.MethodIds;
            var loaded = new RemoteSession(clientTypes: reordered, knownIds: new MemoryStream(saved.ToArray())).Client.MethodIds;
            var unloaded = new RemoteSession(clientTypes: reordered).Client.MethodIds;

            Assert.Equal(original, loaded);
            Assert.NotEqual(original, unloaded);
        }

        [Fact]
        public void MethodUnknownToTheServerGoesToTheBackwardsCompatibleHandler()
        {
            var saved = new MemoryStream();
            var types = new[] {typeof (ITestDevice), typeof (IOldDevice)};
            new RemoteSession(clientTypes: types).Client.Save(saved);
            var session = new RemoteSession(clientTypes: types, knownIds: new MemoryStream(saved.ToArray()));

            // The proxy is built by hand with object id 2, because the server's types never
            // include IOldDevice. The call therefore falls to TestRoot's backwards-compatible
            // handler, which multiplies by 10, so 5 gives 50.
            var old = (IOldDevice) new MethodProxy(session.Client, 2, typeof (IOldDevice)).GetTransparentProxy();

            Assert.Equal(50, old.Old(5));
        }

        [Fact]
        public void TransportIsChosenBySizeOfParametersAndResult()
        {
            var client = new RemoteSession().Client;

            // The expected commands follow the declared types: only ints use the simple call, a
            // string result alone uses GetData, a string parameter alone uses SetData, and a
            // string in both directions uses the two-step command.
            Assert.Equal(Command.SimpleMethodCall, client.Transport("Add"));
            Assert.Equal(Command.SimpleMethodCall, client.Transport("Increment"));
            Assert.Equal(Command.GetDataMethodCall, client.Transport("get_Name"));
            Assert.Equal(Command.SetDataMethodCall, client.Transport("Length"));
            Assert.Equal(Command.SetDataTwoStepMethodCall, client.Transport("Echo"));
        }

        [Theory]
        [InlineData(15, 1)]
        [InlineData(31, 2)]
        [InlineData(32, 3)]
        public void LargeDataGoesInPartsOfTheLinksDataSize(int textLength, int parts)
        {
            // A string of up to 127 characters travels as one length byte and the characters.
            var session = new RemoteSession(16);
            var device = session.GetDevice();
            // Counting before and after the call separates this call's SetData commands from any
            // sent while connecting.
            var sent = session.PcSide.Count(Command.SetDataMethodCall);

            Assert.Equal(textLength, device.Length(new string('x', textLength)));

            // With data size 16, 15 characters plus the length byte make 16 bytes, one part. 31
            // make 32 bytes, two parts, and 32 make 33 bytes, so a third part starts.
            Assert.Equal(parts, session.PcSide.Count(Command.SetDataMethodCall) - sent);
        }

        [Fact]
        public void UnknownObjectIdIsAGeneralError()
        {
            var client = new RemoteSession().Client;

            // 99 is an object id this session never handed out.
            Assert.Throws<GeneralErrorException>(() => client.CallMethod<int>(99, client.MethodId(typeof (ITestDevice).GetMethod("Add")), new object[] {1, 2}));
        }
    }
}
