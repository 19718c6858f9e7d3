using System.Net.Sockets;
using System.Runtime.CompilerServices;
namespace AdvancedTCPCommunication
{
    /// <summary>
    /// Handlers receive the raising object as sender plus disconnect arguments.
    /// </summary>
    public delegate void DisConnectEventHandler(object sender, DisConnectEventArgs e);
}
