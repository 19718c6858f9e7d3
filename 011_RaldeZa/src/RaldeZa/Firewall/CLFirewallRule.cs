/*
 * Describes one firewall rule as inclusive start and end ranges for source and destination address
 * and port, plus protocol, action, priority and redirect target. ObjMngFirewall keeps these rules
 * in priority-keyed tables, and a packet matches a rule when each of its values falls inside the
 * rule's range.
 */
namespace RaldeZa.Firewall
{
  using System;

  public class CLFirewallRule
  {
    public enum ActionEnum
    {
      Allow = 0,
      Block = 1,
      Redirect = 2
    }

    public enum ProtocolEnum
    {
      TCP = 0x01,
      UDP = 0x02,
      ICMP = 0x04,
      All = TCP | UDP | ICMP
    }

    public UInt32 SrcIPAddressStart { get; set; }
    public UInt32 SrcIPAddressEnd { get; set; }
    public UInt32 DstIPAddressStart { get; set; }
    public UInt32 DstIPAddressEnd { get; set; }
    public ushort SrcPortStart { get; set; }
    public ushort SrcPortEnd { get; set; }
    public ushort DstPortStart { get; set; }
    public ushort DstPortEnd { get; set; }
    public ProtocolEnum Protocol { get; set; }
    public ActionEnum Action { get; set; }
    public int Priority { get; set; }

    public UInt32 RedirectIP { get; set; }
    public UInt16 RedirectPortFrom { get; set; }
    public UInt16 RedirectPortTo { get; set; }
  }
}
