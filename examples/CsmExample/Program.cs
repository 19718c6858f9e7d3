using System;
using System.Threading;
using CopyShopManagerCommunication;
using Framework = CopyShopManagerCommunication.CopyShopManager_CommunicationFramework;

// A shop manager (server) and a monitor (client) on loopback exchange Messages and their answers.
// Usage: CsmExample.exe [port]   (default 18655)
class Program
{
    static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 18655;
        ManualResetEvent monitorConnected = new ManualResetEvent(false);
        ManualResetEvent managerConnected = new ManualResetEvent(false);

        Framework shopManager = new Framework();
        shopManager.Connected += (s, e) => managerConnected.Set();
        shopManager.InitializeListening(port, (socketHandle, message) =>
        {
            Console.WriteLine("shop manager: got " + message.MessageID + " '" + message.MessageData + "' from " + message.MachineName);
            return new Framework.MessageResponse(new Framework.Message(message.MessageID, "Printer 1|Printer 2"));
        });

        Framework monitor = new Framework();
        monitor.Connected += (s, e) => monitorConnected.Set();
        monitor.InitializeConnection("127.0.0.1", port, (socketHandle, message) =>
        {
            Console.WriteLine("monitor: got " + message.MessageID + " '" + message.MessageData + "'");
            return new Framework.MessageResponse(new Framework.Message(message.MessageID, "removed"));
        });

        if (!monitorConnected.WaitOne(5000) || !managerConnected.WaitOne(5000))
        {
            Console.WriteLine("no connection");
            return 1;
        }

        Framework.MessageResponse answer = monitor.SendDataAndWaitForAnswer(new Framework.Message("GETDEVICES", null), TimeSpan.FromSeconds(5));
        Console.WriteLine("monitor: answer " + (answer.Exception != null ? answer.Exception.Message : answer.Result.MessageID + " '" + answer.Result.MessageData + "'"));
        bool ok = answer.Exception == null;

        answer = shopManager.SendDataAndWaitForAnswer(new Framework.Message(CopyShopManagerCommunicationEnums.CommandCSMToMonitor.RemoveDevice, "Printer 2"), TimeSpan.FromSeconds(5));
        Console.WriteLine("shop manager: answer " + (answer.Exception != null ? answer.Exception.Message : answer.Result.MessageID + " '" + answer.Result.MessageData + "'"));
        ok = ok && answer.Exception == null;

        monitor.Stop();
        shopManager.Stop();
        Thread.Sleep(500); // let the connection threads end first: Mono 6.8 may hang when they end during its shutdown
        return ok ? 0 : 1;
    }
}
