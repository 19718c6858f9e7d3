// Stand-in for the hotspot server program (login, credit and licence authority; not in the repo) that
// hotspotservice.exe (011 ObjMngCommunication) connects to on ServiceIP:8654 over AdvancedTCPCommunication
// with encryption. It greets (HELLO), sends SETOPTIONS built from options.txt, answers DOLOGOUT, STATUS
// and CHANGEPASSWORD (against accounts.txt), logs NEWDHCPCLIENT/REMOVEDDHCPCLIENT, and pushes LOGIN,
// LOGOUT, LOGGEDINCLIENTS, CUSTOMERMOVED and SETOPTIONS on commands read from standard input; a pushed login
// (login IP MAC TYPE NAME) holds the account NAME of accounts.txt for STATUS, CHANGEPASSWORD and DOLOGOUT.
// As licence authority it always refuses: every DOLOGIN is answered REGORDEMOINVALID, SETOPTIONS always
// has web-block off, and after each SETOPTIONS it sends SETREGISTATION False (not registered).
// Usage: mono HotspotServer.exe [data folder holding options.txt and accounts.txt] [port]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using AdvancedTCPCommunication;

namespace HotspotServer
{
    internal class Account
    {
        public string Type;
        public string Name;
        public string Password;
        public decimal Amount;
        public string Currency;
        public bool Disabled;
    }

    internal class Session
    {
        public Account Account;
        public string Mac;
        public DateTime LoginTime;
    }

    internal static class Program
    {
        private static readonly string Sep = ServerCommunication.cTXTSep;
        private static ServerCommunication s_Server;
        private static string s_Folder;
        private static readonly Dictionary<string, Session> s_Sessions = new Dictionary<string, Session>();
        private static readonly object s_Lock = new object();

        private static void Main(string[] args)
        {
            s_Folder = args.Length > 0 ? args[0] : AppDomain.CurrentDomain.BaseDirectory;
            int port = args.Length > 1 ? int.Parse(args[1]) : 8654;
            s_Server = new ServerCommunication();
            s_Server.UseEncryption = true;
            s_Server.Connect += (s, e) => { Log("connected"); s_Server.SendData(e.ClientSocket, "HELLO. PLEASURE TO MEET YOU!"); };
            s_Server.DisConnect += (s, e) => Log("disconnected");
            s_Server.DataArrival += (s, e) => Handle(e.DataSocket, e.Data);
            s_Server.ListenOnPort(port);
            Log("listening on port " + port + ", data in " + s_Folder);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Command(line.Trim());
            }
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        private static void Log(string text)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + text);
        }

        private static string B64(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? "")); }
        private static string UnB64(string s) { try { return Encoding.UTF8.GetString(Convert.FromBase64String(s)); } catch { return ""; } }

        /// <summary>Commands: login IP MAC TYPE [NAME of accounts.txt] | logout IP | moved IP | clients | options</summary>
        private static void Command(string line)
        {
            string[] p = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0) return;
            switch (p[0].ToLowerInvariant())
            {
                case "login":
                    if (p.Length < 4) break;
                    Account account = p.Length > 4 ? LoadAccounts().FirstOrDefault(a => a.Name == p[4]) : null;
                    lock (s_Lock) s_Sessions[p[1]] = new Session() { Account = account ?? new Account() { Type = p[3], Name = p[1] }, Mac = p[2], LoginTime = DateTime.Now };
                    Push("LOGIN" + Sep + p[1] + Sep + p[2] + Sep + p[3]);
                    break;
                case "logout":
                    if (p.Length < 2) break;
                    lock (s_Lock) s_Sessions.Remove(p[1]);
                    Push("LOGOUT" + Sep + p[1]);
                    break;
                case "moved":
                    if (p.Length < 2) break;
                    lock (s_Lock) s_Sessions.Remove(p[1]);
                    Push("CUSTOMERMOVED" + Sep + p[1]);
                    break;
                case "clients":
                    Push(LoggedInClients());
                    break;
                case "options":
                    Push("SETOPTIONS" + Sep + BuildOptions());
                    Push("SETREGISTATION" + Sep + "False");
                    break;
                default:
                    Log("unknown command: " + line);
                    break;
            }
        }

        private static void Push(string message)
        {
            Log("push " + message);
            s_Server.SendData(message);
        }

        private static string LoggedInClients()
        {
            lock (s_Lock)
            {
                return "LOGGEDINCLIENTS" + Sep + string.Join("<>", s_Sessions.Select(kv => kv.Key + "|" + kv.Value.Mac + "|" + kv.Value.Account.Type));
            }
        }

        private static void Handle(Socket socket, string data)
        {
            if (string.IsNullOrEmpty(data)) return;
            string[] d = Regex.Split(data, Sep);
            switch (d[0])
            {
                case "PING":
                    s_Server.SendData(socket, "PONG");
                    return;
                case "HELLO. PLEASURE TO MEET YOU, TOO! I´M WINNIE THE WLAN GATEWAY.":
                    Log("gateway " + (d.Length > 2 ? d[2] : "") + " version " + (d.Length > 1 ? d[1] : "") + " leases: " + (d.Length > 3 ? Leases(d[3]) : ""));
                    s_Server.SendData(socket, "SETOPTIONS" + Sep + BuildOptions());
                    s_Server.SendData(socket, "SETREGISTATION" + Sep + "False");
                    s_Server.SendData(socket, LoggedInClients());
                    return;
                case "NEWDHCPCLIENT":
                case "REMOVEDDHCPCLIENT":
                    Log(d[0] + " " + (d.Length > 1 ? d[1] : "") + " " + (d.Length > 2 ? UnB64(d[2]) : ""));
                    return;
                case "AWAIT":
                    if (d.Length < 3) return;
                    string answer = Answer(d.Skip(2).ToArray());
                    Log(d[2] + " -> " + answer);
                    s_Server.SendData(socket, d[1] + Sep + answer);
                    return;
                default:
                    Log("unknown message: " + data);
                    return;
            }
        }

        private static string Leases(string b64)
        {
            return string.Join(", ", UnB64(b64).Split(new[] { "<>" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => string.Join(" ", l.Split(';').Select(UnB64))));
        }

        private static string Answer(string[] r)
        {
            switch (r[0])
            {
                case "DOLOGIN":
                    return "REGORDEMOINVALID";
                case "DOLOGOUT":
                    lock (s_Lock)
                    {
                        Session s;
                        if (r.Length < 2 || !s_Sessions.TryGetValue(r[1], out s)) return "ERROR";
                        s_Sessions.Remove(r[1]);
                        return "OK" + Sep + s.Account.Amount.ToString(CultureInfo.InvariantCulture);
                    }
                case "STATUS":
                    lock (s_Lock)
                    {
                        Session s;
                        if (r.Length < 2 || !s_Sessions.TryGetValue(r[1], out s)) return "ERROR";
                        if (s.Account.Type == "LOGINCODE")
                        {
                            int left = Math.Max(0, (int)s.Account.Amount - (int)(DateTime.Now - s.LoginTime).TotalMinutes);
                            return "1" + Sep + left + Sep + "WLANMANAGER";
                        }
                        return s.Account.Amount.ToString(CultureInfo.InvariantCulture) + Sep + s.Account.Currency;
                    }
                case "CHANGEPASSWORD":
                    return r.Length < 4 ? "ERROR" : ChangePassword(r[1], UnB64(r[2]), UnB64(r[3]));
                default:
                    return "ERROR";
            }
        }

        private static string ChangePassword(string ip, string oldPassword, string newPassword)
        {
            Session s;
            lock (s_Lock)
            {
                if (!s_Sessions.TryGetValue(ip, out s) || s.Account.Type != "MEMBER") return "ERROR";
            }
            List<Account> accounts = LoadAccounts();
            Account a = accounts.FirstOrDefault(x => x.Name == s.Account.Name);
            if (a == null || string.IsNullOrEmpty(newPassword)) return "ERROR";
            if (a.Password != oldPassword) return "OLDPWWRONG";
            a.Password = newPassword;
            File.WriteAllLines(Path.Combine(s_Folder, "accounts.txt"), new[] { "# type;user name or login code;password;credit (MEMBER) or minutes (LOGINCODE);currency;disabled" }
                .Concat(accounts.Select(x => string.Join(";", x.Type, x.Name, x.Password, x.Amount.ToString(CultureInfo.InvariantCulture), x.Currency, x.Disabled ? "1" : "0"))));
            return "OK";
        }

        private static List<Account> LoadAccounts()
        {
            List<Account> result = new List<Account>();
            foreach (string line in File.ReadAllLines(Path.Combine(s_Folder, "accounts.txt")))
            {
                if (line.StartsWith("#") || line.Trim().Length == 0) continue;
                string[] f = line.Split(';');
                if (f.Length < 4) continue;
                decimal amount;
                decimal.TryParse(f[3], NumberStyles.Number, CultureInfo.InvariantCulture, out amount);
                result.Add(new Account() { Type = f[0].Trim().ToUpperInvariant(), Name = f[1], Password = f[2], Amount = amount,
                    Currency = f.Length > 4 ? f[4] : "", Disabled = f.Length > 5 && f[5] == "1" });
            }
            return result;
        }

        /// <summary>The 16 ';' fields of SETOPTIONS (read by ICWLANSettings.SetData) from options.txt; web-block (field 15) always off.</summary>
        private static string BuildOptions()
        {
            Dictionary<string, string> o = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            List<string> rules = new List<string>();
            foreach (string line in File.ReadAllLines(Path.Combine(s_Folder, "options.txt")))
            {
                int pos = line.IndexOf('=');
                if (line.StartsWith("#") || pos <= 0) continue;
                string key = line.Substring(0, pos).Trim(), value = line.Substring(pos + 1).Trim();
                if (key.Equals("Rule", StringComparison.OrdinalIgnoreCase))
                {
                    string[] f = Regex.Split(value, "<>");
                    f[0] = B64(f[0]);
                    rules.Add(B64(string.Join("<>", f)));
                }
                else
                {
                    o[key] = value;
                }
            }
            Func<string, string> v = k => o.ContainsKey(k) ? o[k] : "";
            Func<string, string> list = k => B64(string.Join(";", v(k).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => B64(x.Trim()))));
            return string.Join(";", v("ShowTerms"), B64(v("Terms")), v("AutoLogout"), v("AutoLogoutMinutes"), v("AllowPasswordChange"),
                v("AllowedLoginTypes"), v("StandardLanguage"), B64(v("LoginScreenText")), v("FirewallSetting"), v("AllowedApps"),
                v("AllowLAN"), B64(string.Join(";", rules)), list("FreeMACs"), list("FreeDomains"), "0", v("WebBlockCategories"));
        }
    }
}
