using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using AdvancedTCPCommunication;
using CopyShopManagerCommunication;
using Xunit;
using Framework = CopyShopManagerCommunication.CopyShopManager_CommunicationFramework;

public class TcpTests
{
    static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TextAndBytesRoundTrip(bool encryption)
    {
        string text = "XPSFILETRANSFER" + ClientCommunication.cTXTSep + "Grüße aus Köln – I´M 日本";
        byte[] payload = new byte[50000];
        new Random(7).NextBytes(payload);
        int port = FreePort();
        DataArrivalEventArgs atServer = null, atClient = null;
        ManualResetEvent serverGot = new ManualResetEvent(false), clientGot = new ManualResetEvent(false), connected = new ManualResetEvent(false);

        ServerCommunication server = new ServerCommunication { UseEncryption = encryption };
        server.Connect += (s, e) => connected.Set();
        server.DataArrival += (s, e) => { atServer = e; server.SendByteData(e.DataSocket, e.Data, e.ByteData); serverGot.Set(); };
        server.ListenOnPort(port);
        ClientCommunication client = new ClientCommunication { UseEncryption = encryption };
        client.DataArrival += (s, e) => { atClient = e; clientGot.Set(); };
        try
        {
            Assert.True(client.Connect("127.0.0.1", port));
            Assert.True(connected.WaitOne(Wait)); // with encryption: raised only after the handshake
            Assert.True(client.SendByteData(text, payload));
            Assert.True(serverGot.WaitOne(Wait) && clientGot.WaitOne(Wait));
            Assert.Equal(text, atServer.Data);
            Assert.Equal(payload, atServer.ByteData);
            Assert.Equal(text, atClient.Data);
            Assert.Equal(payload, atClient.ByteData);

            clientGot.Reset();
            server.SendData(text);
            Assert.True(clientGot.WaitOne(Wait));
            Assert.Equal(text, atClient.Data);
            Assert.Null(atClient.ByteData);
        }
        finally
        {
            client.Close();
            server.CloseSockets();
        }
    }

    [Fact]
    public void DisconnectIsRaisedOnBothSides()
    {
        int port = FreePort();
        ManualResetEvent connected = new ManualResetEvent(false), serverLost = new ManualResetEvent(false), clientLost = new ManualResetEvent(false);
        ServerCommunication server = new ServerCommunication();
        server.Connect += (s, e) => connected.Set();
        server.DisConnect += (s, e) => serverLost.Set();
        server.ListenOnPort(port);
        ClientCommunication client = new ClientCommunication();
        client.DisConnect += (s, e) => clientLost.Set();
        try
        {
            // the client closes: the server sees a 0-byte receive
            Assert.True(client.Connect("127.0.0.1", port));
            Assert.True(connected.WaitOne(Wait));
            client.Close();
            Assert.True(clientLost.WaitOne(0)); // Close() raises DisConnect on the own side
            Assert.True(serverLost.WaitOne(Wait));

            // the server closes
            clientLost.Reset();
            connected.Reset();
            Assert.True(client.Connect("127.0.0.1", port));
            Assert.True(connected.WaitOne(Wait));
            Thread.Sleep(200); // Connect is raised before the server re-arms its accept
            server.CloseSockets();
            Assert.True(clientLost.WaitOne(Wait));
            Assert.False(client.SendData("PING"));
        }
        finally
        {
            client.Close();
            server.CloseSockets();
        }
    }

    [Fact]
    public void ByteTextSplitOverTwoReads()
    {
        int port = FreePort();
        DataArrivalEventArgs atServer = null;
        ManualResetEvent serverGot = new ManualResetEvent(false);
        ServerCommunication server = new ServerCommunication();
        server.DataArrival += (s, e) => { atServer = e; serverGot.Set(); };
        server.ListenOnPort(port);
        byte[] package = PacketHelper.CreatePackage("HELLOWORLD", new byte[0]);
        try
        {
            using (Socket raw = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { NoDelay = true })
            {
                raw.Connect(IPAddress.Loopback, port);
                raw.Send(package, 0, 45, SocketFlags.None); // both headers and "HELLO"
                Thread.Sleep(300);
                raw.Send(package, 45, package.Length - 45, SocketFlags.None);
                Assert.True(serverGot.WaitOne(Wait));
                Assert.Equal("HELLOWORLD", atServer.Data);
                Assert.Empty(atServer.ByteData);
            }
        }
        finally
        {
            server.CloseSockets();
        }
    }

    [Fact]
    public void SerializedDataComesBackButOtherTypesAreRefused()
    {
        List<string> prices = new List<string> { "Copier A", "0.10" };
        Assert.Equal(prices, CommonTCPFunctions.DeSerializeObject(CommonTCPFunctions.SerializeObject(prices)));
        Assert.Throws<SerializationException>(() => CommonTCPFunctions.DeSerializeObject(CommonTCPFunctions.SerializeObject(new Version(1, 0))));
        Assert.Throws<SerializationException>(() => CommonTCPFunctions.DeSerializeObjectFromByteArray(CommonTCPFunctions.SerializeObjectToByteArray(new Version(1, 0))));
    }

    [Fact]
    public void SendReturnAnswersAndTimesOut()
    {
        int port = FreePort();
        Framework shopManager = new Framework(), monitor = new Framework();
        ManualResetEvent connected = new ManualResetEvent(false), answered = new ManualResetEvent(false);
        try
        {
            shopManager.InitializeListening(port, (h, m) => new Framework.MessageResponse(new Framework.Message(m.MessageID, "answer to " + m.MessageData)));
            monitor.Connected += (s, e) => connected.Set();
            monitor.InitializeConnection("127.0.0.1", FreePort(), (h, m) => null); // nobody listens there
            Thread.Sleep(300);
            monitor.InitializeConnection("127.0.0.1", port, (h, m) => null);
            Assert.True(connected.WaitOne(Wait));

            Framework.MessageResponse response = monitor.SendDataAndWaitForAnswer(new Framework.Message(CopyShopManagerCommunicationEnums.CommandCSMToMonitor.DevicesData, "A"), Wait);
            Assert.Null(response.Exception);
            Assert.Equal("answer to A", response.Result.MessageData);

            Framework.MessageResponse viaCallback = null;
            monitor.SendData(new Framework.Message("ID", "B"), (r, info) => { viaCallback = r; answered.Set(); });
            Assert.True(answered.WaitOne(Wait));
            Assert.Null(viaCallback.Exception);
            Assert.Equal("answer to B", viaCallback.Result.MessageData);

            // data of a type that is no plain data is not rebuilt: no answer comes
            response = monitor.SendDataAndWaitForAnswer(new Framework.Message("ID", new Version(1, 0)), TimeSpan.FromMilliseconds(500));
            Assert.Equal("TIMEOUT", response.Exception.Message);

            // no connection: no answer comes, the wait ends with TIMEOUT
            Framework alone = new Framework();
            response = alone.SendDataAndWaitForAnswer(new Framework.Message("ID", "C"), TimeSpan.FromMilliseconds(300));
            Assert.Equal("TIMEOUT", response.Exception.Message);

            // an explicit time-out fires when no answer arrives in time
            answered.Reset();
            alone.SendData(new Framework.Message("ID", "D"), null, (r, info) => { viaCallback = r; answered.Set(); }, IntPtr.Zero, TimeSpan.FromMilliseconds(100));
            Assert.True(answered.WaitOne(Wait));
            Assert.Equal("TIMEOUT", viaCallback.Exception.Message);
        }
        finally
        {
            monitor.Stop();
            Thread.Sleep(100);
            shopManager.Stop();
        }
    }
}
