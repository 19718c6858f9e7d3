using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using AdvancedTCPCommunication;

// A server and a client on loopback exchange text and a byte payload with encryption on.
// Usage: TcpExample.exe [port]   (default 18654)
class Program
{
    static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 18654;
        string sep = ClientCommunication.cTXTSep;
        byte[] payload = new byte[100000];
        new Random(1).NextBytes(payload);
        ManualResetEvent done = new ManualResetEvent(false);
        bool intact = false;

        ServerCommunication server = new ServerCommunication();
        server.UseEncryption = true;
        server.Connect += (s, e) =>
        {
            Console.WriteLine("server: client connected, encryption handshake done");
            server.SendData(e.ClientSocket, "HELLO. PLEASURE TO MEET YOU!");
        };
        server.DataArrival += (s, e) =>
        {
            Console.WriteLine("server: got '" + e.Data + "'" + (e.ByteData != null ? " + " + e.ByteData.Length + " bytes" : ""));
            if (e.ByteData != null)
                server.SendByteData(e.DataSocket, "RECEIVED" + sep + e.ByteData.Length, e.ByteData);
        };
        server.DisConnect += (s, e) => Console.WriteLine("server: client disconnected");
        server.ListenOnPort(port);

        ClientCommunication client = new ClientCommunication();
        client.UseEncryption = true;
        client.DataArrival += (s, e) =>
        {
            Console.WriteLine("client: got '" + e.Data + "'" + (e.ByteData != null ? " + " + e.ByteData.Length + " bytes" : ""));
            string[] data = Regex.Split(e.Data, sep);
            if (data[0] == "HELLO. PLEASURE TO MEET YOU!")
            {
                client.SendData("HELLO. PLEASURE TO MEET YOU, TOO! I´M THE EXAMPLE CLIENT." + sep + "V1.0");
                client.SendByteData("FILETRANSFER" + sep + "UNZIPPED" + sep + "example.bin", payload);
            }
            else if (data[0] == "RECEIVED")
            {
                intact = e.ByteData != null && e.ByteData.SequenceEqual(payload);
                done.Set();
            }
        };
        if (!client.Connect("127.0.0.1", port))
        {
            Console.WriteLine("client: connect failed");
            return 1;
        }
        bool answered = done.WaitOne(10000);
        Console.WriteLine("client: payload came back intact: " + intact);
        client.Close();
        Thread.Sleep(300);
        server.CloseSockets();
        return answered && intact ? 0 : 1;
    }
}
