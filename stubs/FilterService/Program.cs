// Stand-in for the online web filter service (filterservice.example:8965, outside the repo) that 011_RaldeZa's
// WebBlockOnlineFilter asks whether a site is blocked. It answers "CHECKSITE|<url>|<categories>|1;" from the list in
// sites.txt ("domain[/path] category" lines) over the same connection, one answer per question:
//   CHECKSITE|BLOCKED_DOMAIN|<domain>|<category>;        the domain is listed in one of the asked categories
//   CHECKSITE|BLOCKED_PATH|<domain>|<path>|<category>;   the path is listed in one of the asked categories
//   CHECKSITE|NOT_BLOCKED|<domain>|<path>|<category>;    listed, but in a category not asked for
//   CHECKSITE|OK_ENTRIES;                                 not listed itself, but entries below it are
//   CHECKSITE|OK_NOENTRIES;                               nothing listed for it
// Usage: mono FilterService.exe [sites file] [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FilterServiceStandIn
{
    internal static class Program
    {
        private class Site
        {
            public string Domain;
            public string Path;
            public int Category;
        }

        private static readonly List<Site> s_Sites = new List<Site>();

        private static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sites.txt");
            int port = args.Length > 1 ? int.Parse(args[1]) : 8965;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 2 || parts[0].StartsWith("#"))
                    continue;
                int slash = parts[0].IndexOf('/');
                s_Sites.Add(new Site
                {
                    Domain = (slash < 0 ? parts[0] : parts[0].Substring(0, slash)).ToLowerInvariant(),
                    Path = slash < 0 ? null : parts[0].Substring(slash),
                    Category = int.Parse(parts[1])
                });
            }
            TcpListener listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            Console.WriteLine("filter service stand-in: " + s_Sites.Count + " sites from " + file + ", port " + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte[] buffer = new byte[1000];
                    StringBuilder pending = new StringBuilder();
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        pending.Append(Encoding.Default.GetString(buffer, 0, n));
                        string text = pending.ToString();
                        int end;
                        while ((end = text.IndexOf(';')) >= 0)
                        {
                            string answer = Answer(text.Substring(0, end)) + ";";
                            Console.WriteLine(text.Substring(0, end) + " -> " + answer);
                            byte[] a = Encoding.Default.GetBytes(answer);
                            stream.Write(a, 0, a.Length);
                            text = text.Substring(end + 1);
                        }
                        pending.Clear().Append(text);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static string Answer(string question)
        {
            string[] q = question.Split('|');
            int asked;
            if (q.Length < 3 || q[0] != "CHECKSITE" || !int.TryParse(q[2], out asked))
                return "CHECKSITE|ERROR";
            string url = q[1];
            int scheme = url.IndexOf("//");
            if (scheme >= 0)
                url = url.Substring(scheme + 2);
            int slash = url.IndexOf('/');
            string host = (slash < 0 ? url : url.Substring(0, slash)).ToLowerInvariant();
            string path = slash < 0 ? "" : url.Substring(slash);

            bool entriesBelow = false;
            foreach (Site site in s_Sites)
            {
                bool hostMatches = host == site.Domain || host.EndsWith("." + site.Domain);
                if (hostMatches && site.Path == null)
                    return (site.Category & asked) != 0
                        ? "CHECKSITE|BLOCKED_DOMAIN|" + site.Domain + "|" + site.Category
                        : "CHECKSITE|NOT_BLOCKED|" + site.Domain + "||" + site.Category;
                if (hostMatches && path.StartsWith(site.Path, StringComparison.OrdinalIgnoreCase))
                    return (site.Category & asked) != 0
                        ? "CHECKSITE|BLOCKED_PATH|" + site.Domain + "|" + site.Path + "|" + site.Category
                        : "CHECKSITE|NOT_BLOCKED|" + site.Domain + "|" + site.Path + "|" + site.Category;
                entriesBelow |= hostMatches || site.Domain.EndsWith("." + host);
            }
            return entriesBelow ? "CHECKSITE|OK_ENTRIES" : "CHECKSITE|OK_NOENTRIES";
        }
    }
}
