/*
 * Keeps two ordered firewall rule tables, one used before login and one after, and classifies a
 * packet by scanning the chosen table for the first rule whose ranges contain it. Initialize must
 * run first: it converts the WLAN and LAN bounds, fills the pre-login table, builds the
 * LAN-blocking rule and then applies the stored settings. The pre-login rules allow WLAN clients
 * HTTP, plus HTTPS, DNS and DHCP on the gateway, and block the rest. SetFirewallRules later
 * rebuilds the post-login table, turning server rule descriptions into internal rules through
 * ConvertFirewallRule. Addresses are held after htonl, so ranges compare numerically, and each
 * table and the free-website list has its own lock.
 */
namespace RaldeZa.Firewall
{
  using System;
  using System.Net;
  using System.Collections.Generic;
  using System.Runtime.InteropServices;
  using System.Security.Cryptography;

  public static class ObjMngFirewall
  {
    /// <summary>
    /// Post-login rules keyed by priority. SortedList enumerates keys in ascending order, so a
    /// lower key is checked first and wins. The list is guarded by s_LoggedInFirewallRulesListLock.
    /// </summary>
    static SortedList<int, CLFirewallRule> LoggedInFirewallRules =
                                                    new SortedList<int, CLFirewallRule> ();
    /// <summary>
    /// Full port range 0–65535, used for rules that should match any port.
    /// </summary>
    private static UInt16 s_PortMax = 0xffff;
    private static UInt16 s_PortMin = 0;
    /// <summary>
    /// WLAN and LAN bounds in htonl form, written only by Initialize. The WLAN range decides which
    /// sources IsFreeWebSite treats as clients and what a local Any range means in
    /// ConvertFirewallRule.
    /// </summary>
    private static UInt32 s_WLANStartAddress;
    private static UInt32 s_WLANEndAddress;
    private static UInt32 s_LANStartAddress;
    private static UInt32 s_LANEndAddress;
    private static long s_IPAddressMin = 0;
    private static long s_IPAddressMax = IPAddress.None.Address;

    /// <summary>
    /// Addresses in htonl form that WLAN clients may reach on ports 80 and 443 before login,
    /// whatever the pre-login rules say. The list may be null until it is set.
    /// </summary>
    private static List<UInt32> s_FreeWebsites;
    /// <summary>
    /// There is one lock per shared collection. Because the two rule tables use different locks,
    /// scanning one table never waits on a rebuild of the other.
    /// </summary>
    private static Object s_LoggedInFirewallRulesListLock = new Object ();
    private static Object s_NotLoggedInFirewallRulesListLock = new Object ();
    private static Object s_FreeWebsitesLock = new Object ();
    /// <summary>
    /// Pre-login rules, filled by Initialize with keys 1 to 11 in the order they are added.
    /// </summary>
    static SortedList<int, CLFirewallRule> NotLoggedInFirewallRules =
                                                    new SortedList<int, CLFirewallRule> ();

    /// <summary>
    /// LAN-blocking rule built by Initialize and re-added to the post-login table whenever LAN
    /// access is off. The same instance is reused, so each add rewrites its Priority.
    /// </summary>
    private static CLFirewallRule s_BlockLANFirewallRule;

    [DllImport ("wsock32.dll")]
    private static extern UInt32 htonl (UInt32 value);

    /// <summary>
    /// Inserts a rule into the table chosen by ruleType and writes the final key into
    /// rule.Priority. A null rule or a priority already in use returns false and changes nothing.
    /// Priority 0 means append at Count + 1, so a table holding 3 rules gives key 4.
    /// </summary>
    public static bool AddFirewallRule (CLFirewallRule rule, int priority, RuleTypeEnum ruleType)
    {
      if (rule == null)
        return false;

      if (ruleType == RuleTypeEnum.LoggedInRule)
      {
        // Monitor locks are re-entrant, so callers that already hold this lock, such as
        // SetLoggedInFirewallRules, can call in without deadlocking.
        lock (s_LoggedInFirewallRulesListLock)
        {
          // This check runs before 0 is replaced, so an explicit priority that is already taken is
          // rejected rather than overwritten.
          if (LoggedInFirewallRules.ContainsKey (priority))
            return false;

          if (priority == 0)
            priority = LoggedInFirewallRules.Count + 1;

          rule.Priority = priority;
          LoggedInFirewallRules.Add (priority, rule);
        }
      }
      else if (ruleType == RuleTypeEnum.NotLoggedInRule)
      {
        lock (s_NotLoggedInFirewallRulesListLock)
        {
          if (NotLoggedInFirewallRules.ContainsKey (priority))
            return false;

          if (priority == 0)
            priority = NotLoggedInFirewallRules.Count + 1;

          rule.Priority = priority;
          NotLoggedInFirewallRules.Add (priority, rule);
        }
      }

      return true;
    }

    /// <summary>
    /// Empties one table under its lock; the next priority-0 add then receives key 1.
    /// </summary>
    public static void DeleteAllFirewallRules (RuleTypeEnum ruleType)
    {
      if (ruleType == RuleTypeEnum.LoggedInRule)
      {
        lock (s_LoggedInFirewallRulesListLock)
        {
          LoggedInFirewallRules.Clear ();
        }
      }
      else if (ruleType == RuleTypeEnum.NotLoggedInRule)
      {
        lock (s_NotLoggedInFirewallRulesListLock)
        {
          NotLoggedInFirewallRules.Clear ();
        }
      }


    }

    /// <summary>
    /// Must run before CheckRules or SetFirewallRules, because it sets the address bounds they
    /// compare against and creates s_BlockLANFirewallRule. Every rule below is appended with
    /// priority 0, so the order of the calls is the order in which the rules are evaluated.
    /// </summary>
    public static void Initialize (IPAddress wlanGatewayAddress, IPAddress wlanStartAddress,
      IPAddress wlanEndAddress, IPAddress lanStartAddress,
      IPAddress lanEndAddress, List<UInt32> freeWebsites)
    {

      // Storing the bounds in htonl form lets IsFreeWebSite and checkRules range-check addresses
      // with plain numeric comparison.
      s_WLANEndAddress = htonl ((UInt32)wlanEndAddress.Address);
      s_WLANStartAddress = htonl ((UInt32)wlanStartAddress.Address);
      s_LANStartAddress = htonl ((UInt32)lanStartAddress.Address);
      s_LANEndAddress = htonl ((UInt32)lanEndAddress.Address);
      s_FreeWebsites = freeWebsites;
      AddSystemFreewebSites ();
      // Clearing first restarts the keys at 1 and keeps a second call from appending a second
      // copy. The WLAN-to-LAN block therefore gets key 1 and beats the HTTP allow at key 2: a WLAN
      // client reaching a LAN host on port 80 is Blocked.
      DeleteAllFirewallRules (RuleTypeEnum.NotLoggedInRule);

      ////Block WLAN devices to access LAN resources.
      AddFirewallRule (new CLFirewallRule ()
      {
        SrcIPAddressStart = s_WLANStartAddress,
        SrcIPAddressEnd = s_WLANEndAddress,
        SrcPortStart = s_PortMin,
        SrcPortEnd = s_PortMax,
        DstIPAddressStart = s_LANStartAddress,
        DstIPAddressEnd = s_LANEndAddress,
        DstPortStart = s_PortMin,
        DstPortEnd = s_PortMax,
        Action = CLFirewallRule.ActionEnum.Block,
        Protocol = CLFirewallRule.ProtocolEnum.All
      }, 0, RuleTypeEnum.NotLoggedInRule);

      ////Allow WLAN-devices to access HTTP
      AddFirewallRule (new CLFirewallRule ()
      {
        SrcIPAddressStart = s_WLANStartAddress,
        SrcIPAddressEnd = s_WLANEndAddress,
        SrcPortStart = s_PortMin,
        SrcPortEnd = s_PortMax,
        DstIPAddressStart = htonl ((UInt32)s_IPAddressMin),
        DstIPAddressEnd = htonl ((UInt32)s_IPAddressMax),
        DstPortStart = 80,
        DstPortEnd = 80,
        Action = CLFirewallRule.ActionEnum.Allow,
        Protocol = CLFirewallRule.ProtocolEnum.TCP
      }, 0, RuleTypeEnum.NotLoggedInRule);

      ////Allow Inet to respond WLAN HTTP-request
      AddFirewallRule (new CLFirewallRule ()
      {
        SrcIPAddressStart = htonl ((UInt32)s_IPAddressMin),
        SrcIPAddressEnd = htonl ((UInt32)s_IPAddressMax),
        SrcPortStart = 80,
        SrcPortEnd = 80,
        DstIPAddressStart = s_WLANStartAddress,
        DstIPAddressEnd = s_WLANEndAddress,
        DstPortStart = s_PortMin,
        DstPortEnd = s_PortMax,
        Action = CLFirewallRule.ActionEnum.Allow,
        Protocol = CLFirewallRule.ProtocolEnum.TCP
      }, 0, RuleTypeEnum.NotLoggedInRule);

      ////Allow WLAN-devices to access HTTPs
      AddFirewallRule (new CLFirewallRule ()
      {
        SrcIPAddressStart = s_WLANStartAddress,
        SrcIPAddressEnd = s_WLANEndAddress,
        SrcPortStart = s_PortMin,
        SrcPortEnd = s_PortMax,
        DstIPAddressStart = htonl ((UInt32)wlanGatewayAddress.Address),
        DstIPAddressEnd = htonl ((UInt32)wlanGatewayAddress.Address),
        DstPortStart = 443,
        DstPortEnd = 443,
        Action = CLFirewallRule.ActionEnum.Allow,
        Protocol = CLFirewallRule.ProtocolEnum.TCP
      }, 0, RuleTypeEnum.NotLoggedInRule);

      ////Allow Inet to respond WLAN HTTPs-request
      AddFirewallRule (new CLFirewallRule ()
      {
        SrcIPAddressStart = htonl ((UInt32)wlanGatewayAddress.Address),
        SrcIPAddressEnd = htonl ((UInt32)wlanGatewayAddress.Address),
        SrcPortStart = 443,
        SrcPortEnd = 443,
        DstIPAddressStart = s_WLANStartAddress,
        DstIPAddressEnd = s_WLANEndAddress,
        DstPortStart = s_PortMin,
        DstPortEnd = s_PortMax,
        Action = CLFirewallRule.ActionEnum.Allow,
        Protocol = CLFirewallRule.ProtocolEnum.TCP
      }, 0, RuleTypeEnum.NotLoggedInRule);

      ////Allow DNS Request
      AddFirewallRule (new CLFirewallRule ()
      {
        SrcIPAddressStart = s_WLANStartAddress,
        SrcIPAddressEnd = s_WLANEndAddress,
        SrcPortStart = s_PortMin,
        SrcPortEnd = s_PortMax,
        DstIPAddressStart = htonl ((UInt32)wlanGatewayAddress.Address),
        DstIPAddressEnd = htonl ((UInt32)wlanGatewayAddress.Address),
        DstPortStart = 53,
        DstPortEnd = 53,
        Action = CLFirewallRule.ActionEnum.Allow,
        Protocol = CLFirewallRule.ProtocolEnum.UDP
      }, 0, RuleTypeEnum.NotLoggedInRule);

      ////Allow DNS Response
      AddFirewallRule (new CLFirewallRule ()
      {
        SrcIPAddressStart = htonl ((UInt32)wlanGatewayAddress.Address),
        SrcIPAddressEnd = htonl ((UInt32)wlanGatewayAddress.Address),
        SrcPortStart = 53,
        SrcPortEnd = 53,
        DstIPAddressStart = s_WLANStartAddress,
        DstIPAddressEnd = s_WLANEndAddress,
        DstPortStart = s_PortMin,
        DstPortEnd = s_PortMax,
        Action = CLFirewallRule.ActionEnum.Allow,
        Protocol = CLFirewallRule.ProtocolEnum.UDP
      }, 0, RuleTypeEnum.NotLoggedInRule);

      ////Allow DHCP Requests
      AddFirewallRule (new CLFirewallRule ()
      {
        SrcIPAddressStart = s_WLANStartAddress,
        SrcIPAddressEnd = s_WLANEndAddress,
        SrcPortStart = s_PortMin,
        SrcPortEnd = s_PortMax,
        DstIPAddressStart = htonl ((UInt32)wlanGatewayAddress.Address),
        DstIPAddressEnd = htonl ((UInt32)wlanGatewayAddress.Address),
        DstPortStart = 67,
        DstPortEnd = 67,
        Action = CLFirewallRule.ActionEnum.Allow,
        Protocol = CLFirewallRule.ProtocolEnum.UDP
      }, 0, RuleTypeEnum.NotLoggedInRule);

      ////Allow DHCP Responses
      AddFirewallRule (new CLFirewallRule ()
      {
        SrcIPAddressStart = htonl ((UInt32)wlanGatewayAddress.Address),
        SrcIPAddressEnd = htonl ((UInt32)wlanGatewayAddress.Address),
        SrcPortStart = 67,
        SrcPortEnd = 67,
        DstIPAddressStart = htonl ((UInt32)IPAddress.None.Address),
        DstIPAddressEnd = htonl ((UInt32)IPAddress.None.Address),
        DstPortStart = s_PortMin,
        DstPortEnd = s_PortMax,
        Action = CLFirewallRule.ActionEnum.Allow,
        Protocol = CLFirewallRule.ProtocolEnum.UDP
      }, 0, RuleTypeEnum.NotLoggedInRule);

      ////Block all other traffic from WLAN devices
      AddFirewallRule (new CLFirewallRule ()
      {
        SrcIPAddressStart = s_WLANStartAddress,
        SrcIPAddressEnd = s_WLANEndAddress,
        SrcPortStart = s_PortMin,
        SrcPortEnd = s_PortMax,
        DstIPAddressStart = htonl ((UInt32)s_IPAddressMin),
        DstIPAddressEnd = htonl ((UInt32)s_IPAddressMax),
        DstPortStart = s_PortMin,
        DstPortEnd = s_PortMax,
        Action = CLFirewallRule.ActionEnum.Block,
        Protocol = CLFirewallRule.ProtocolEnum.All
      }, 0, RuleTypeEnum.NotLoggedInRule);

      // Key 11, the last pre-login rule, blocks all remaining traffic addressed to WLAN hosts.
      // Only packets matched by an earlier key get through to WLAN clients.
      AddFirewallRule (new CLFirewallRule ()
      {
        SrcIPAddressStart = htonl ((UInt32)s_IPAddressMin),
        SrcIPAddressEnd = htonl ((UInt32)s_IPAddressMax),
        SrcPortStart = s_PortMin,
        SrcPortEnd = s_PortMax,
        DstIPAddressStart = s_WLANStartAddress,
        DstIPAddressEnd = s_WLANEndAddress,
        DstPortStart = s_PortMin,
        DstPortEnd = s_PortMax,
        Action = CLFirewallRule.ActionEnum.Block,
        Protocol = CLFirewallRule.ProtocolEnum.All
      }, 0, RuleTypeEnum.NotLoggedInRule);

      // LAN access is blocked after login only when the settings forbid it and the post-login
      // table is still empty.
      bool blockLAN = ICWLANSettings.Instance.AllowLAN == false && LoggedInFirewallRules.Count == 0;
      {
        // The rule is built in every case because SetFirewallRules and SetLoggedInFirewallRules
        // add this instance whenever allowLAN is false. It has the same ranges as pre-login key 1.
        s_BlockLANFirewallRule = new CLFirewallRule ()
        {
          SrcIPAddressStart = s_WLANStartAddress,
          SrcIPAddressEnd = s_WLANEndAddress,
          SrcPortStart = s_PortMin,
          SrcPortEnd = s_PortMax,
          DstIPAddressStart = s_LANStartAddress,
          DstIPAddressEnd = s_LANEndAddress,
          DstPortStart = s_PortMin,
          DstPortEnd = s_PortMax,
          Action = CLFirewallRule.ActionEnum.Block,
          Protocol = CLFirewallRule.ProtocolEnum.All
        };
      }


      // SetFirewallRules below clears the post-login table and re-adds this rule according to its
      // own allowLAN argument.
      if (blockLAN)
        AddFirewallRule (s_BlockLANFirewallRule, 0, RuleTypeEnum.LoggedInRule);
      // options the server sent before the firewall was set up (SETOPTIONS) apply now
      SetFirewallRules (ICWLANSettings.Instance.FirewallSetting, ICWLANSettings.Instance.FirewallRules,
        ICWLANSettings.Instance.FirewallAllowedApps, ICWLANSettings.Instance.AllowLAN);

    }

    /// <summary>
    /// Outcome of CheckRules. NotFound covers no matching rule, an unknown rule type and an
    /// exception during the scan.
    /// </summary>
    public enum ResultEnum
    {
      NotFound,
      Allowed,
      Blocked,
      Free,
      Redirected
    }

    /// <summary>
    /// Selects which table AddFirewallRule, DeleteAllFirewallRules and CheckRules act on.
    /// </summary>
    public enum RuleTypeEnum
    {
      LoggedInRule = 1,
      NotLoggedInRule = 2
    }

    /// <summary>
    /// Classifies one packet against the table for ruleType. Pre-login traffic to or from a free
    /// website returns Free before any rule is examined; post-login traffic skips that check.
    /// matchedRule is non-null only for Redirected, and addresses must be in the same htonl form as
    /// the stored rules.
    /// </summary>
    public static ResultEnum CheckRules (UInt32 srcIP, ushort srcPort, UInt32 dstIP,
      ushort dstPort, CLFirewallRule.ProtocolEnum protocol, RuleTypeEnum ruleType,
      out CLFirewallRule matchedRule)
    {
      ResultEnum rslt;
      if (ruleType == RuleTypeEnum.NotLoggedInRule)
      {

        if (IsFreeWebSite (srcIP, srcPort, dstIP, dstPort))
        {
          matchedRule = null;
          return ResultEnum.Free;
        }
        else
        {
          // The lock is held for the whole scan, so a concurrent rebuild cannot change the list
          // during enumeration.
          lock (s_NotLoggedInFirewallRulesListLock)
          {
            rslt = checkRules (srcIP, srcPort, dstIP, dstPort, protocol,
              NotLoggedInFirewallRules, out matchedRule);
          }
        }
      }
      else if (ruleType == RuleTypeEnum.LoggedInRule)
      {
        lock (s_LoggedInFirewallRulesListLock)
        {
          rslt = checkRules (srcIP, srcPort, dstIP, dstPort, protocol,
            LoggedInFirewallRules, out matchedRule);
        }

      }
      else
      {
        matchedRule = null;
        return ResultEnum.NotFound;
      }

      return rslt;
    }

    /// <summary>
    /// Separates client requests from replies by source. A source inside the WLAN range is matched
    /// on destination port 80 or 443 and destination address; any other source is matched on source
    /// port and source address. So a client sending to a listed address on 443 is free, and so is
    /// that address answering from 443. A null list frees nothing.
    /// </summary>
    private static bool IsFreeWebSite (UInt32 srcIP, ushort srcPort, UInt32 dstIP, ushort dstPort)
    {
      if (s_WLANEndAddress >= srcIP && s_WLANStartAddress <= srcIP)
      {
        if (dstPort == 80 || dstPort == 443)
        {
          lock (s_FreeWebsitesLock)
          {
            if ((s_FreeWebsites != null) && (s_FreeWebsites.Contains (dstIP)))
              return true;
            else
              return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        if (srcPort == 80 || srcPort == 443)
        {
          lock (s_FreeWebsitesLock)
          {
            if ((s_FreeWebsites != null) && (s_FreeWebsites.Contains (srcIP)))
              return true;
            else
              return false;
          }
        }
        else
          return false;
      }
    }

    /// <summary>
    /// Walks the rules in ascending priority and returns at the first one matching protocol, both
    /// address ranges and both port ranges, with every bound inclusive. The protocol must equal the
    /// packet's value exactly or the rule must be All; the flags are not combined bitwise. An empty
    /// list or any exception yields NotFound.
    /// </summary>
    private static ResultEnum checkRules (UInt32 srcIP, ushort srcPort, UInt32 dstIP,
      ushort dstPort, CLFirewallRule.ProtocolEnum protocol,
      SortedList<int, CLFirewallRule> rules, out CLFirewallRule matchedRule)
    {
      try
      {
        foreach (KeyValuePair<int, CLFirewallRule> keyValuePair in rules)
        {
          //Nur gültige Regel prüfen, in Protokollen übereinstimmen
          if ((keyValuePair.Value.Protocol == protocol) ||
            (keyValuePair.Value.Protocol == CLFirewallRule.ProtocolEnum.All))
          {
            //Inhalt der Regeln prüfen
            if (keyValuePair.Value.SrcIPAddressStart <= srcIP  &&
                keyValuePair.Value.SrcIPAddressEnd >= srcIP)
            {
              // A packet port of 0 passes both bounds, so a packet passed with port 0 matches any
              // port range.
              if ((keyValuePair.Value.SrcPortStart <= srcPort || srcPort == 0) &&
              (keyValuePair.Value.SrcPortEnd >= srcPort || srcPort == 0))
              {
                if (keyValuePair.Value.DstIPAddressStart <= dstIP &&
                    keyValuePair.Value.DstIPAddressEnd >= dstIP)
                {
                  if ((keyValuePair.Value.DstPortStart <= dstPort || dstPort == 0) &&
                    (keyValuePair.Value.DstPortEnd >= dstPort || dstPort == 0))
                  {
                    // Only Redirect hands back the rule, giving the caller RedirectIP and the
                    // redirect port range.
                    if (keyValuePair.Value.Action == CLFirewallRule.ActionEnum.Allow)
                    {
                      matchedRule = null;
                      return ResultEnum.Allowed;
                    }
                    else if (keyValuePair.Value.Action == CLFirewallRule.ActionEnum.Block)
                    {
                      matchedRule = null;
                      return ResultEnum.Blocked;
                    }
                    else if (keyValuePair.Value.Action == CLFirewallRule.ActionEnum.Redirect)
                    {
                      matchedRule = keyValuePair.Value;
                      return ResultEnum.Redirected;
                    }
                  }

                }
              }
            }
          }
        }
        matchedRule = null;
        return ResultEnum.NotFound;
      }
      catch
      {
        matchedRule = null;
        return ResultEnum.NotFound;
      }
    }

    /// <summary>
    /// Turns an htonl-form value back into dotted text; htonl undoes the earlier swap, so
    /// 0xC0A80001 prints as 192.168.0.1.
    /// </summary>
    private static string getIP (UInt32 ip)
    {
      return new IPAddress (htonl (ip)).ToString ();
    }



    /// <summary>
    /// Stores the caller's list instance, not a copy, so later changes the caller makes to that
    /// list are seen by IsFreeWebSite.
    /// </summary>
    public static void SetFreewebsites (List<UInt32> list)
    {
      lock (s_FreeWebsitesLock)
      {
        s_FreeWebsites = list;
      }
      AddSystemFreewebSites ();
    }

    private static void AddSystemFreewebSites ()
    {
      lock (s_FreeWebsitesLock)
      {
      }
    }


    /// <summary>
    /// Returns the host's addresses in htonl form, or an empty array when resolution fails. An IPv6
    /// entry makes the Address getter throw, which also ends in the empty array.
    /// </summary>
    private static UInt32[] ResolveIP (string domain)
    {
      try
      {
        IPHostEntry hostEntry = Dns.Resolve (domain);
        if (hostEntry == null || hostEntry.AddressList == null)
          return new UInt32[0];

        UInt32[] ret = new UInt32[hostEntry.AddressList.Length];
        for (int i = 0; i < hostEntry.AddressList.Length; i++)
        {
          ret[i] = htonl ((UInt32)hostEntry.AddressList[i].Address);
        }
        return ret;
      }
      catch (Exception)
      {
        return new UInt32[0];

      }
    }


    public static void AddFreeWebSite (IPAddress ip)
    {
      if (IPAddress.None.Equals (ip))
        return;

      lock (s_FreeWebsitesLock)
      {
        var netIP = htonl ((UInt32)ip.Address);
        if (!s_FreeWebsites.Contains (netIP))
          s_FreeWebsites.Add (netIP);
      }
    }

    /// <summary>
    /// Rebuilds the post-login table from the settings. Restricted, AllowAll and any unknown value
    /// all leave at most the LAN-blocking rule, so other post-login traffic ends as NotFound;
    /// FirewallRules also converts the supplied rules. Before Initialize creates
    /// s_BlockLANFirewallRule, AddFirewallRule rejects the null rule and no LAN block is added.
    /// </summary>
    public static void SetFirewallRules (ICWLANSettings.FirewallSettingEnum firewallSetting,
      List<CLICWLANFirewallRule> rules, ICWLANSettings.AllowedAppsEnum allowedAppsEnum, bool allowLAN)
    {
      switch (firewallSetting)
      {
        case ICWLANSettings.FirewallSettingEnum.Restricted:
          {
            // Clearing and re-adding under one lock keeps CheckRules from seeing the table empty
            // in between.
            lock (s_LoggedInFirewallRulesListLock)
            {
              LoggedInFirewallRules.Clear ();
              if (allowLAN == false)
                AddFirewallRule (s_BlockLANFirewallRule, 0, RuleTypeEnum.LoggedInRule);
            }
            break;
          }
        case ICWLANSettings.FirewallSettingEnum.FirewallRules:
          {
            SetLoggedInFirewallRules (rules, allowLAN);
            return;
          }

        case ICWLANSettings.FirewallSettingEnum.AllowAll:
        default:
          {
            lock (s_LoggedInFirewallRulesListLock)
            {
              LoggedInFirewallRules.Clear ();
              if (allowLAN == false)
                AddFirewallRule (s_BlockLANFirewallRule, 0, RuleTypeEnum.LoggedInRule);
            }

            break;
          }
      }
    }

    /// <summary>
    /// The whole rebuild happens under the lock. When added, the LAN-blocking rule takes key 1 and
    /// so overrides any supplied rule. The rest follow in list order, skipping null, disabled or
    /// unconvertible entries: rules [A, disabled B, C] with LAN blocked give keys 1 (LAN), 2 (A)
    /// and 3 (C).
    /// </summary>
    private static void SetLoggedInFirewallRules (List<CLICWLANFirewallRule> rules, bool allowLan)
    {
      lock (s_LoggedInFirewallRulesListLock)
      {
        LoggedInFirewallRules.Clear ();
        if (allowLan == false)
          AddFirewallRule (s_BlockLANFirewallRule, 0, RuleTypeEnum.LoggedInRule);

        if (rules == null || rules.Count == 0)
          return;

        for (int i = 0; i < rules.Count; i++)
        {
          if (rules[i] == null || rules[i].Disabled == true)
            continue;

          CLFirewallRule fwRule = ConvertFirewallRule (rules[i]);
          if (fwRule != null)
            AddFirewallRule (fwRule, 0, RuleTypeEnum.LoggedInRule);
        }
      }


    }

    /// <summary>
    /// Maps a server rule description to internal ranges. It returns null for a null rule, an
    /// unknown range type or direction, or any exception such as unparseable address text, which is
    /// logged. Local Any means the WLAN range, remote Any means every address, and port Any means
    /// 0–65535.
    /// </summary>
    static CLFirewallRule ConvertFirewallRule (CLICWLANFirewallRule rule)
    {
      if (rule == null)
        return null;

      try
      {

        UInt32 outLocalIPAddressFrom;
        UInt32 outLocalIPAddressTo;

        switch (rule.LocalIPRangeType)
        {
          case CLICWLANFirewallRule.ICWLANFirewallRule_RangeTypeEnum.Single:
            {
              // Single collapses the range to one address, with both bounds equal to the parsed
              // value.
              outLocalIPAddressFrom = htonl ((UInt32)IPAddress.Parse (rule.LocalIPFrom).Address);
              outLocalIPAddressTo = outLocalIPAddressFrom;
              break;
            }

          case CLICWLANFirewallRule.ICWLANFirewallRule_RangeTypeEnum.Range:
            {
              outLocalIPAddressFrom = htonl ((UInt32)IPAddress.Parse (rule.LocalIPFrom).Address);
              outLocalIPAddressTo = htonl ((UInt32)IPAddress.Parse (rule.LocalIPTo).Address);
              break;
            }

          case CLICWLANFirewallRule.ICWLANFirewallRule_RangeTypeEnum.Any:
            {
              outLocalIPAddressFrom = s_WLANStartAddress;
              outLocalIPAddressTo = s_WLANEndAddress;
              break;
            }
          default:
            return null;
        }


        UInt32 outRemoteIPAddressFrom;
        UInt32 outRemoteIPAddressTo;
        switch (rule.RemoteIPRangeType)
        {
          case CLICWLANFirewallRule.ICWLANFirewallRule_RangeTypeEnum.Single:
            {
              outRemoteIPAddressFrom = htonl ((UInt32)IPAddress.Parse (rule.RemoteIPFrom).Address);
              outRemoteIPAddressTo = outRemoteIPAddressFrom;
              break;
            }

          case CLICWLANFirewallRule.ICWLANFirewallRule_RangeTypeEnum.Range:
            {
              outRemoteIPAddressFrom = htonl ((UInt32)IPAddress.Parse (rule.RemoteIPFrom).Address);
              outRemoteIPAddressTo = htonl ((UInt32)IPAddress.Parse (rule.RemoteIPTo).Address);
              break;
            }

          case CLICWLANFirewallRule.ICWLANFirewallRule_RangeTypeEnum.Any:
            {
              outRemoteIPAddressFrom = 0;
              outRemoteIPAddressTo = (UInt32)IPAddress.Parse ("255.255.255.255").Address;
              break;
            }
          default:
            return null;
        }

        UInt32 outLocalPortFrom;
        UInt32 outLocalPortTo;

        switch (rule.LocalPortRangeType)
        {
          case CLICWLANFirewallRule.ICWLANFirewallRule_RangeTypeEnum.Single:
            {
              // Narrowed to 16 bits to fit the ushort port fields of CLFirewallRule.
              outLocalPortFrom = (UInt16)rule.LocalPortFrom;
              outLocalPortTo = outLocalPortFrom;
              break;
            }

          case CLICWLANFirewallRule.ICWLANFirewallRule_RangeTypeEnum.Range:
            {
              outLocalPortFrom = (UInt16)rule.LocalPortFrom;
              outLocalPortTo = (UInt16)rule.LocalPortTo;
              break;
            }

          case CLICWLANFirewallRule.ICWLANFirewallRule_RangeTypeEnum.Any:
            {
              outLocalPortFrom = s_PortMin;
              outLocalPortTo = s_PortMax;
              break;
            }
          default:
            return null;
        }

        UInt32 outRemotePortFrom;
        UInt32 outRemotePortTo;
        switch (rule.RemotePortRangeType)
        {
          case CLICWLANFirewallRule.ICWLANFirewallRule_RangeTypeEnum.Single:
            {
              outRemotePortFrom = (UInt16)rule.RemotePortFrom;
              outRemotePortTo = outRemotePortFrom;
              break;
            }
          case CLICWLANFirewallRule.ICWLANFirewallRule_RangeTypeEnum.Range:
            {
              outRemotePortFrom = (UInt16)rule.RemotePortFrom;
              outRemotePortTo = (UInt16)rule.RemotePortTo;
              break;
            }

          case CLICWLANFirewallRule.ICWLANFirewallRule_RangeTypeEnum.Any:
            {
              outRemotePortFrom = s_PortMin;
              outRemotePortTo = s_PortMax;
              break;
            }
          default:
            return null;
        }

        UInt32 outRedirectIP;
        UInt16 outRedirectPortFrom;
        UInt16 outRedirectPortTo;
        if (rule.ActionType == CLICWLANFirewallRule.ICWLANFirewallRule_ActionTypeEnum.Redirect)
        {
          outRedirectIP = htonl ((UInt32)IPAddress.Parse (rule.RedirectToIP).Address);
          outRedirectPortFrom = (UInt16)rule.RedirectToPort;
          // The redirect range keeps the width of the local port range in either direction: local
          // 8000–8010 with RedirectToPort 9000 gives 9000 + 8010 − 8000, so 9000–9010.
          outRedirectPortTo = (UInt16)(outRedirectPortFrom + outLocalPortTo - outLocalPortFrom);
        }
        else
        {
          // Non-redirect rules carry zeros; checkRules hands back a rule only for Redirect, so
          // these values are never returned to a caller.
          outRedirectIP = 0;
          outRedirectPortFrom = 0;
          outRedirectPortTo = 0;
        }

        // Unknown action types become Block and unknown protocols become All, so an unrecognised
        // rule matches every protocol and blocks.
        CLFirewallRule.ActionEnum action = ConvertActionEnum (rule.ActionType);
        CLFirewallRule.ProtocolEnum protocol = ConvertProtocolEnum (rule.Protocol);


        //判断方向 如果是Outgoing
        if (rule.Direction == CLICWLANFirewallRule.ICWLANFirewallRule_DirectionEnum.Outgoing)
        {
          //如果是外出的规则，则本机(Local)在SRC，远程在DST
          return new CLFirewallRule ()
          {
            SrcIPAddressStart = outLocalIPAddressFrom,
            SrcIPAddressEnd = outLocalIPAddressTo,
            SrcPortStart = (UInt16)outLocalPortFrom,
            SrcPortEnd = (UInt16)outLocalPortTo,
            DstIPAddressStart = outRemoteIPAddressFrom,
            DstIPAddressEnd = outRemoteIPAddressTo,
            DstPortStart = (UInt16)outRemotePortFrom,
            DstPortEnd = (UInt16)outRemotePortTo,
            Action = action,
            Protocol = protocol,
            RedirectIP = outRedirectIP,
            RedirectPortFrom = outRedirectPortFrom,
            RedirectPortTo = outRedirectPortTo
          };
        }
        else if (rule.Direction == CLICWLANFirewallRule.ICWLANFirewallRule_DirectionEnum.Incoming)
        {
          //如果是传入的规则，则远程在SRC，本机(Local)在DST
          return new CLFirewallRule ()
          {
            SrcIPAddressStart = outRemoteIPAddressFrom,
            SrcIPAddressEnd = outRemoteIPAddressTo,
            SrcPortStart = (UInt16)outRemotePortFrom,
            SrcPortEnd = (UInt16)outRemotePortTo,
            DstIPAddressStart = outLocalIPAddressFrom,
            DstIPAddressEnd = outLocalIPAddressTo,
            DstPortStart = (UInt16)outLocalPortFrom,
            DstPortEnd = (UInt16)outLocalPortTo,
            Action = action,
            Protocol = protocol,
            RedirectIP = outRedirectIP,
            RedirectPortFrom = outRedirectPortFrom,
            RedirectPortTo = outRedirectPortTo
          };
        }
        else
          return null;
      }
      catch (Exception ex)
      {

        // Only the message is logged; the caller receives null and skips the rule.
        Logwriter.CLLogwriter.getInstance ().WriteLog (ex.Message, "ConvertFirewallRule",
                                      Logwriter.CLLogwriter.LogFileType.ErrorLog);
        return null;
      }
    }

    /// <summary>
    /// Maps each protocol value to its counterpart; any other value becomes All.
    /// </summary>
    private static CLFirewallRule.ProtocolEnum ConvertProtocolEnum (
      CLICWLANFirewallRule.ICWLANFirewallRule_ProtocolTypeEnum type)
    {
      switch (type)
      {
        case CLICWLANFirewallRule.ICWLANFirewallRule_ProtocolTypeEnum.TCP:
          {
            return CLFirewallRule.ProtocolEnum.TCP;
          }

        case CLICWLANFirewallRule.ICWLANFirewallRule_ProtocolTypeEnum.UDP:
          {
            return CLFirewallRule.ProtocolEnum.UDP;
          }

        case CLICWLANFirewallRule.ICWLANFirewallRule_ProtocolTypeEnum.ICMP:
          {
            return CLFirewallRule.ProtocolEnum.ICMP;
          }

        case CLICWLANFirewallRule.ICWLANFirewallRule_ProtocolTypeEnum.All:
          {
            return CLFirewallRule.ProtocolEnum.All;
          }

        default:
          {
            return CLFirewallRule.ProtocolEnum.All;
          }
      }
    }

    /// <summary>
    /// Maps each action value to its counterpart; any other value becomes Block.
    /// </summary>
    private static CLFirewallRule.ActionEnum ConvertActionEnum (
      CLICWLANFirewallRule.ICWLANFirewallRule_ActionTypeEnum type)
    {
      switch (type)
      {
        case CLICWLANFirewallRule.ICWLANFirewallRule_ActionTypeEnum.Allow:
          {
            return CLFirewallRule.ActionEnum.Allow;
          }

        case CLICWLANFirewallRule.ICWLANFirewallRule_ActionTypeEnum.Block:
          {
            return CLFirewallRule.ActionEnum.Block;
          }

        case CLICWLANFirewallRule.ICWLANFirewallRule_ActionTypeEnum.Redirect:
          {
            return CLFirewallRule.ActionEnum.Redirect;
          }

        default:
          {
            return CLFirewallRule.ActionEnum.Block;
          }
      }
    }
  }
}
