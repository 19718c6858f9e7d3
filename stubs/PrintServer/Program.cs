// Stand-in for the print server (not in the repo) that PrinterPreview.exe connects to on TCP 8963 over
// AdvancedTCPCommunication with encryption. It greets (HELLO), asks for the job (TRANSFERINFORMATION), writes the
// received pages (zip, single page or XPS) to the output folder and answers PRINTING; it prints nothing.
// For V2010 jobs it sends the page images of <jobs folder>/<print job id>/ (RESPONSEPREVIEWDATA) and, on
// REQUESTPRINT, copies them to the output folder.
// Usage: mono PrintServer.exe [output folder] [jobs folder] [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using AdvancedTCPCommunication;

namespace PrintServer
{
    internal class Program
    {
        static readonly string Sep = ServerCommunication.cTXTSep;
        static ServerCommunication server = new ServerCommunication();
        static string outFolder, jobsFolder;
        static int nextId = 1;

        static void Main(string[] args)
        {
            outFolder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "printserver");
            jobsFolder = args.Length > 1 ? args[1] : Path.Combine(outFolder, "jobs");
            int port = args.Length > 2 ? int.Parse(args[2]) : 8963;
            Directory.CreateDirectory(outFolder);

            server.UseEncryption = true;
            server.Connect += (s, e) => Send(e.ClientSocket, "HELLO. PLEASURE TO MEET YOU!");
            server.DataArrival += Server_DataArrival;
            server.ListenOnPort(port);
            Console.WriteLine("PrintServer stand-in listening on " + port + ", writing to " + outFolder);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit") { }
            server.CloseSockets();
        }

        static void Send(Socket socket, string text)
        {
            Console.WriteLine("-> " + (text.Length > 200 ? text.Substring(0, 200) + "..." : text));
            server.SendData(socket, text);
        }

        static string[] JobPages(string printJobId)
        {
            string dir = Path.Combine(jobsFolder, printJobId);
            if (!Directory.Exists(dir)) return new string[0];
            return Directory.GetFiles(dir).Where(f => Regex.IsMatch(f, @"\.(jpg|png|bmp|emf)$", RegexOptions.IgnoreCase)).OrderBy(f => f).ToArray();
        }

        static void Server_DataArrival(object sender, DataArrivalEventArgs e)
        {
            string[] d = Regex.Split(e.Data, Regex.Escape(Sep));
            Console.WriteLine("<- " + (e.Data.Length > 200 ? e.Data.Substring(0, 200) + "..." : e.Data)
                + (e.ByteData != null ? " + " + e.ByteData.Length + " bytes" : ""));
            int id;
            switch (d[0])
            {
                case "HELLO. PLEASURE TO MEET YOU, TOO!":
                    // V2008: page sizes|printer|copies|colour|client|login; XPS: the same + from|to|landscape|duplex;
                    // V2010: "...V2010."|from|to|printer|copies|colour|client|login|duplex
                    lock (server) id = nextId++;
                    bool v2010 = d[1].EndsWith("V2010.");
                    Console.WriteLine(v2010
                        ? "job " + id + ": pages " + d[2] + "-" + d[3] + " on '" + d[4] + "', copies " + d[5] + ", colour " + d[6] + ", client " + d[7]
                        : "job " + id + ": page sizes " + d[2] + " on '" + d[3] + "', copies " + d[4] + ", colour " + d[5] + ", client " + d[6]);
                    Send(e.DataSocket, "TRANSFERINFORMATION" + Sep + "READY" + Sep + id + Sep + (v2010 ? "V2010" : "V2"));
                    break;

                case "FILETRANSFER":
                case "XPSFILETRANSFER":
                    // ZIPPED/UNZIPPED | machine | base64 content (V1, else empty) | id | client; V2 content in ByteData
                    byte[] content = e.ByteData ?? Convert.FromBase64String(d[3]);
                    string ext = d[0] == "XPSFILETRANSFER" ? ".xps" : d[1] == "ZIPPED" ? ".zip" : ".page";
                    string file = Path.Combine(outFolder, "job_" + d[4] + "_" + d[2] + ext);
                    File.WriteAllBytes(file, content);
                    Console.WriteLine("written " + file + " (" + content.Length + " bytes)");
                    Send(e.DataSocket, content.Length > 0 ? "PRINTING" : "DATAERROR");
                    break;

                case "REQUESTPREVIEWDATA":
                    // print job id -> RESPONSEPREVIEWDATA|<base64 int[] of the image lengths> + the images one after another
                    string[] pages = JobPages(d[1]);
                    List<byte> data = new List<byte>();
                    int[] lengths = new int[pages.Length];
                    for (int i = 0; i < pages.Length; i++)
                    {
                        byte[] b = File.ReadAllBytes(pages[i]);
                        lengths[i] = b.Length;
                        data.AddRange(b);
                    }
                    Console.WriteLine("preview of job " + d[1] + ": " + pages.Length + " page(s)");
                    server.SendByteData(e.DataSocket, "RESPONSEPREVIEWDATA" + Sep + CommonTCPFunctions.SerializeObject(lengths), data.ToArray());
                    break;

                case "REQUESTPRINT":
                    // id | print job id: the job is already here, its pages go to the output folder
                    string[] jobPages = JobPages(d[2]);
                    foreach (string p in jobPages)
                        File.Copy(p, Path.Combine(outFolder, "job_" + d[1] + "_" + Path.GetFileName(p)), true);
                    Console.WriteLine("printed job " + d[2] + ": " + jobPages.Length + " page(s) copied to " + outFolder);
                    Send(e.DataSocket, jobPages.Length > 0 ? "PRINTING" : "DATAERROR");
                    break;

                case "REQUESTDELETEPRINTJOB":
                    Console.WriteLine("print job " + d[1] + " cancelled by the client");
                    break;
            }
        }
    }
}
