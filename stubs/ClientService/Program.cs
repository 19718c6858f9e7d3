// Stand-in for the client service (ICService; not in the repo) that PrinterPreview.exe connects to on TCP 8961
// over AdvancedTCPCommunication with encryption. It greets (HELLO), sends the print servers (PRINTSERVERIP2) and
// the printer list (SENDPRINTERLIST) read from service.txt, checks the credit of a print job against a balance
// it keeps (OK / PAYMENTREQUIRED / NOCREDIT), takes payments by login code (SENDPAYMENT), prices fax jobs and
// writes received fax pages to the output folder. It sends nothing anywhere else.
// Usage: mono ClientService.exe [service.txt] [output folder] [port]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using AdvancedTCPCommunication;

namespace ClientService
{
    internal class Program
    {
        static readonly string Sep = ServerCommunication.cTXTSep;
        static readonly object padlock = new object();
        static ServerCommunication server = new ServerCommunication();
        static decimal balance;
        static Dictionary<string, decimal> loginCodes = new Dictionary<string, decimal>();
        static SortedList<string, string> printServers = new SortedList<string, string>();
        static List<string> printers = new List<string>();
        static string defaultPrinter = "";
        static decimal faxPrice;
        static bool faxPerMinute;
        static string outFolder;

        static void Main(string[] args)
        {
            string dataFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "service.txt");
            outFolder = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "clientservice");
            int port = args.Length > 2 ? int.Parse(args[2]) : 8961;
            Directory.CreateDirectory(outFolder);
            LoadData(dataFile);

            server.UseEncryption = true;
            server.Connect += (s, e) => Send(e.ClientSocket, "HELLO. PLEASURE TO MEET YOU!");
            server.DataArrival += Server_DataArrival;
            server.ListenOnPort(port);
            Console.WriteLine("ClientService stand-in listening on " + port + ", balance " + balance.ToString(CultureInfo.InvariantCulture));
            // runs until stdin closes or "quit" is typed
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit") { }
            server.CloseSockets();
        }

        static void LoadData(string file)
        {
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("#") || eq < 0) continue;
                string key = line.Substring(0, eq).Trim().ToLowerInvariant(), value = line.Substring(eq + 1).Trim();
                string[] kv = value.Split(new[] { ':' }, 2);
                switch (key)
                {
                    case "balance": balance = Dec(value); break;
                    case "logincode": loginCodes[kv[0]] = Dec(kv[1]); break;
                    case "fax": faxPrice = Dec(kv[0]); faxPerMinute = kv.Length > 1 && bool.Parse(kv[1]); break;
                    case "printserver": printServers[kv[0]] = kv[1]; break;
                    case "printer": printers.Add(PrinterToWire(value)); break;
                    case "default": defaultPrinter = value; break;
                    case "printbillprice": PrintBillRequests.PriceRecords.Add(value); break;
                }
            }
        }

        /// <summary>A printer line of service.txt in the wire form of PrinterCalculationStruct (fields joined by &lt;TYPESEP2&gt;).</summary>
        static string PrinterToWire(string line)
        {
            string[] f = line.Split('|');
            StringBuilder tiers = new StringBuilder();
            foreach (string tier in f[6].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // from-to:bw/colour  ->  From<TYPESEP>To<TYPESEP>Price<TYPESEP>PriceColor<TYPESEP><TYPESEPARR>
                string[] t = tier.Split(':');
                string[] range = t[0].Split('-'), prices = t[1].Split('/');
                tiers.Append(range[0] + "<TYPESEP>" + range[1] + "<TYPESEP>" + prices[0] + "<TYPESEP>" + prices[1] + "<TYPESEP><TYPESEPARR>");
            }
            f[6] = tiers.ToString();
            return string.Join("<TYPESEP2>", f);
        }

        static decimal Dec(string s)
        {
            return decimal.Parse(s.Replace(",", "."), CultureInfo.InvariantCulture);
        }

        static string Str(decimal d)
        {
            return d.ToString("0.00", CultureInfo.InvariantCulture);
        }

        static void Send(Socket socket, string text)
        {
            Console.WriteLine("-> " + (text.Length > 200 ? text.Substring(0, 200) + "..." : text));
            server.SendData(socket, text);
        }

        static void Server_DataArrival(object sender, DataArrivalEventArgs e)
        {
            string[] d = Regex.Split(e.Data, Regex.Escape(Sep));
            Console.WriteLine("<- " + (e.Data.Length > 200 ? e.Data.Substring(0, 200) + "..." : e.Data));
            lock (padlock)
            {
                switch (d[0])
                {
                    case "HELLO. PLEASURE TO MEET YOU, TOO!":
                        // d[1] = who the client is, d[2] = its client id
                        Send(e.DataSocket, "PRINTSERVERIP2" + Sep + CommonTCPFunctions.SerializeObject(printServers));
                        Send(e.DataSocket, "SENDPRINTERLIST" + Sep + string.Join(";", printers) + Sep + (d.Length > 2 ? d[2] : "") + Sep + defaultPrinter);
                        break;

                    case "REQUESTPRINTERPREVIEWCHECKCREDIT":
                        // amount | client id
                        decimal amount = Dec(d[1]);
                        if (amount <= balance)
                        {
                            balance -= amount;
                            Send(e.DataSocket, "RESPONSEPRINTERPREVIEWCHECKCREDIT" + Sep + "OK");
                            Console.WriteLine("credit taken: " + Str(amount) + ", balance left " + Str(balance));
                        }
                        else if (loginCodes.Count > 0)
                            Send(e.DataSocket, "RESPONSEPRINTERPREVIEWCHECKCREDIT" + Sep + "PAYMENTREQUIRED" + Sep + Str(amount));
                        else
                            Send(e.DataSocket, "RESPONSEPRINTERPREVIEWCHECKCREDIT" + Sep + "NOCREDIT");
                        break;

                    case "SENDPAYMENT":
                        // login code | price | client id
                        decimal price = Dec(d[2]), codeBalance;
                        if (!loginCodes.TryGetValue(d[1], out codeBalance))
                            Send(e.DataSocket, "RESPONSESENDPAYMENTRESULT" + Sep + "ERROR" + Sep + "Der Login-Code ist ungültig.");
                        else if (codeBalance < price)
                            Send(e.DataSocket, "RESPONSESENDPAYMENTRESULT" + Sep + "ERROR" + Sep + "Das Guthaben des Login-Codes reicht nicht.");
                        else
                        {
                            loginCodes[d[1]] = codeBalance - price;
                            Send(e.DataSocket, "RESPONSESENDPAYMENTRESULT" + Sep + "OK");
                            Console.WriteLine("paid " + Str(price) + " by login code " + d[1] + ", left " + Str(codeBalance - price));
                        }
                        break;

                    case "REQUESTFAXPRICE":
                        // number | pages
                        int pages = int.Parse(d[2]);
                        Send(e.DataSocket, "RESPONSEFAXPRICEREQUEST" + Sep + Str(faxPerMinute ? faxPrice : faxPrice * pages) + Sep + Str(faxPrice) + Sep + faxPerMinute);
                        break;

                    case "FAXREQUEST":
                        // base64 TIFF pages joined by '|' | number | client id
                        string[] faxPages = d[1].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < faxPages.Length; i++)
                            File.WriteAllBytes(Path.Combine(outFolder, "fax_" + d[2] + "_" + (i + 1) + ".tif"), Convert.FromBase64String(faxPages[i]));
                        Console.WriteLine("fax to " + d[2] + ": " + faxPages.Length + " page(s) written to " + outFolder);
                        Send(e.DataSocket, "RESPONSEFAXREQUEST" + Sep + (faxPages.Length > 0 ? "OK" : "ERROR"));
                        if (faxPages.Length > 0)
                            Send(e.DataSocket, "FAXSTATUS" + Sep + "SENDOK");
                        break;

                    case "REQUESTCLOSEWAITFORPRINTVIEWDIALOG":
                        break;

                    #region PrintBill (016): printer prices, price of a job, credit check (PrintBillRequests.cs)
                    case "REQUESTPROFESSIONALPRINTERFEATURES":
                    case "REQUESTPROFESSIONALPRINTPRICE":
                    case "REQUESTPROFESSIONALCHECKCREDIT":
                        Send(e.DataSocket, PrintBillRequests.Handle(d, ref balance));
                        break;
                    #endregion
                }
            }
        }
    }
}
