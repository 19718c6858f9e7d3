using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BaseFunctions.Encryption;

namespace AdvancedTCPCommunication
{
    /// <summary>
    /// Client end of the TCP link. Uses the packets of ServerCommunication (PacketHelper) and,
    /// with UseEncryption, its _SET_ENCRYPTION_ handshake. Close() raises DisConnect on the calling thread;
    /// Connect replaces a former connection without it.
    /// </summary>
    public class ClientCommunication
    {
        public event DataArrivalEventHandler DataArrival;

        public event DisConnectEventHandler DisConnect;

        public event ConnectEventHandler Connected;

        /// <summary>
        /// Separator of the arguments of a command (same as ServerCommunication.cTXTSep).
        /// </summary>
        public static String cTXTSep = @">--<";

        /// <summary>
        /// Set this flag to true before Connect to use encryption.
        /// </summary>
        public bool UseEncryption = false;

        // The same values as in ServerCommunication; both ends must use the same ones.
        private byte[] SaltBytes = new byte[37];
        private byte[] SaltBytesInit = new byte[29];
        private byte[] initVectorBytes = new byte[16];
        private byte[] initVectorBytesInit = new byte[16];

        private readonly object m_Lock = new object();
        private readonly object m_SendLock = new object();
        private Socket m_Socket;
        private string m_PrivateKey;

        protected void OnDataArrival(DataArrivalEventArgs e)
        {
            if (DataArrival != null)
                DataArrival(this, e);
        }

        protected void OnDisConnect(DisConnectEventArgs e)
        {
            if (DisConnect != null)
                DisConnect(this, e);
        }

        protected void OnConnected(ConnectEventArgs e)
        {
            if (Connected != null)
                Connected(this, e);
        }

        /// <summary>
        /// Connects to a ServerCommunication; closes a former connection first.
        /// </summary>
        /// <returns>true if connected</returns>
        public bool Connect(string host, int port)
        {
            CloseSocket(Detach());
            Socket socket = null;
            try
            {
                IPAddress address;
                if (!IPAddress.TryParse(host, out address))
                {
                    address = Array.Find(Dns.GetHostAddresses(host), a => a.AddressFamily == AddressFamily.InterNetwork);
                }
                socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                socket.Connect(address, port);

                string key = null;
                if (UseEncryption)
                {
                    key = Guid.NewGuid().ToString("N");
                    string init = "_SET_ENCRYPTION_:" + RijndaelSimple.Encrypt(key, "INIT_PASSPHRASE_PLACEHOLDER", SaltBytesInit,
                                                                               "MD5", 1, initVectorBytesInit, 128);
                    socket.Send(Encoding.UTF8.GetBytes(PacketHelper.CreatePackage(init)));
                }

                lock (m_Lock)
                {
                    m_Socket = socket;
                    m_PrivateKey = key;
                }

                Thread receiveThread = new Thread(ReceiveData);
                receiveThread.IsBackground = true;
                receiveThread.Start(new object[] { socket, key });

                OnConnected(new ConnectEventArgs(socket));
                return true;
            }
            catch (Exception ex)
            {
                CommLogWriter.Instance.WriteLog(ex.Message, "Connect", CommLogWriter.CommLogFileType.CommunicationDebugLog);
                if (socket != null)
                    socket.Close();
                return false;
            }
        }

        /// <summary>
        /// Sends a text to the server.
        /// </summary>
        /// <returns>true if sent</returns>
        public bool SendData(string data)
        {
            return Send(data, null);
        }

        /// <summary>
        /// Sends a text and a binary part to the server.
        /// </summary>
        /// <returns>true if sent</returns>
        public bool SendByteData(string data, byte[] byteData)
        {
            return Send(data, byteData == null ? new byte[0] : byteData);
        }

        private bool Send(string data, byte[] byteData)
        {
            try
            {
                Socket socket;
                string key;
                lock (m_Lock)
                {
                    socket = m_Socket;
                    key = m_PrivateKey;
                }
                if (socket == null || !socket.Connected)
                    return false;

                if (key != null) // encrypt only when private key is set
                {
                    data = RijndaelSimple.Encrypt(data, key, SaltBytes, "MD5", 1, initVectorBytes, 128);
                    if (byteData != null)
                        byteData = RijndaelSimple.EncryptByteData(byteData, key, SaltBytes, "MD5", 1, initVectorBytes, 128);
                }

                byte[] package = byteData == null
                    ? Encoding.UTF8.GetBytes(PacketHelper.CreatePackage(data))
                    : PacketHelper.CreatePackage(data, byteData);
                lock (m_SendLock)
                {
                    socket.Send(package);
                }
                return true;
            }
            catch (Exception ex)
            {
                CommLogWriter.Instance.WriteLog(ex.Message, "SendData", CommLogWriter.CommLogFileType.CommunicationDebugLog);
                return false;
            }
        }

        /// <summary>
        /// Closes the connection and raises DisConnect if there was one.
        /// </summary>
        public void Close()
        {
            Socket socket = Detach();
            if (socket == null)
                return;
            CloseSocket(socket);
            try
            {
                OnDisConnect(new DisConnectEventArgs(socket));
            }
            catch (Exception ex)
            {
                CommLogWriter.Instance.WriteLog(ex.Message, "Close", CommLogWriter.CommLogFileType.CommunicationDebugLog);
            }
        }

        private Socket Detach()
        {
            lock (m_Lock)
            {
                Socket socket = m_Socket;
                m_Socket = null;
                m_PrivateKey = null;
                return socket;
            }
        }

        private static void CloseSocket(Socket socket)
        {
            if (socket == null)
                return;
            try
            {
                socket.Shutdown(SocketShutdown.Both);
            }
            catch { }
            socket.Close();
        }

        private void ReceiveData(object state)
        {
            object[] param = (object[])state;
            Socket socket = (Socket)param[0];
            string key = (string)param[1];
            try
            {
                byte[] header = new byte[PacketHelper.HeaderLength];
                while (Receive(socket, header))
                {
                    DataIdentifierEnum identifier;
                    int totalLength = PacketHelper.GetTotalPackageLength(header, out identifier);
                    byte[] data;
                    byte[] byteData = null;
                    if (identifier == DataIdentifierEnum.Data)
                    {
                        data = new byte[totalLength];
                        if (!Receive(socket, data))
                            break;
                    }
                    else if (identifier == DataIdentifierEnum.ByteData)
                    {
                        byte[] byteHeader = new byte[PacketHelper.HeaderLength];
                        if (!Receive(socket, byteHeader))
                            break;
                        int dataLength = PacketHelper.GetDataPackageLength(byteHeader);
                        data = new byte[dataLength];
                        byteData = new byte[totalLength - dataLength - 10];
                        if (!Receive(socket, data) || !Receive(socket, byteData))
                            break;
                    }
                    else
                    {
                        break; // unknown packet, the stream cannot be followed
                    }
                    DataReceived(socket, key, data, byteData);
                }
            }
            catch (Exception ex)
            {
                CommLogWriter.Instance.WriteLog(ex.Message, "ReceiveData", CommLogWriter.CommLogFileType.CommunicationDebugLog);
            }

            bool lost;
            lock (m_Lock)
            {
                lost = (socket == m_Socket);
                if (lost)
                {
                    m_Socket = null;
                    m_PrivateKey = null;
                }
            }
            if (lost)
            {
                CloseSocket(socket);
                OnDisConnect(new DisConnectEventArgs(socket));
            }
        }

        /// <summary>
        /// Fills the buffer; false if the peer closed the connection.
        /// </summary>
        private static bool Receive(Socket socket, byte[] buffer)
        {
            int pos = 0;
            while (pos < buffer.Length)
            {
                int read = socket.Receive(buffer, pos, buffer.Length - pos, SocketFlags.None);
                if (read == 0)
                    return false;
                pos += read;
            }
            return true;
        }

        private void DataReceived(Socket socket, string key, byte[] data, byte[] byteData)
        {
            try
            {
                string dataString = Encoding.UTF8.GetString(data);
                if (key != null) // decrypt only when there is a private key
                {
                    dataString = RijndaelSimple.Decrypt(dataString, key, SaltBytes, "MD5", 1, initVectorBytes, 128);
                    if (byteData != null)
                        byteData = RijndaelSimple.DecryptByteData(byteData, key, SaltBytes, "MD5", 1, initVectorBytes, 128);
                }
                OnDataArrival(new DataArrivalEventArgs(socket, dataString, dataString.Length, byteData));
            }
            catch (Exception ex)
            {
                CommLogWriter.Instance.WriteLog(ex.Message, "DataReceived", CommLogWriter.CommLogFileType.CommunicationDebugLog);
            }
        }
    }
}
