using System.Net.Sockets;

namespace AdvancedTCPCommunication
{
    /// <summary>
    /// Receive state of one connected socket of the ServerCommunication.
    /// </summary>
    public class NetworkClient
    {
        public Socket ClientSocket;

        public byte[] HeaderBuffer;
        public int HeaderPos;

        public byte[] DataBuffer;
        public int DataBufferPos;

        public byte[] ByteHeaderBuffer;
        public int ByteHeaderPos;

        public byte[] ByteDataBuffer;
        public int ByteDataBufferPos;

        public DataIdentifierEnum DataIdentifier;

        /// <summary>
        /// Key of this client, set by its _SET_ENCRYPTION_ handshake; null means plain text.
        /// </summary>
        public string PrivateKey;

        public NetworkClient(Socket clientSocket)
        {
            ClientSocket = clientSocket;
        }
    }
}
