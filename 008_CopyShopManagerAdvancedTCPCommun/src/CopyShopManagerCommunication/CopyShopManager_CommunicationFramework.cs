using System;
using System.Collections.Generic;
using System.Net.Sockets;
using AdvancedTCPCommunication;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Threading;

namespace CopyShopManagerCommunication
{
  /// <summary>
  /// An simple and rebust generic messaging system, built on socket based TCP communication
  /// </summary>
  public class CopyShopManager_CommunicationFramework
  {
    #region Message

    /// <summary>
    /// A message sent via the communication framework
    /// </summary>
    [Serializable]
    public class Message
    {
      /// <summary>
      /// The ID of the message (with this infomation, the reciever knows what to do with the data pressent)
      /// </summary>
      public object MessageID;

      /// <summary>
      /// The data of the message
      /// </summary>
      public object MessageData;

      /// <summary>
      /// The machine name where the message comes from
      /// </summary>
      public string MachineName;

      /// <summary>
      /// Common seperator used in the underlaying socket based communication
      /// </summary>
      public static string CommonSeparator = "<-->";

      /// <summary>
      /// Creates a new Message instance
      /// </summary>
      /// <param name="messageID">The ID of the message</param>
      /// <param name="messageData">The data of the message</param>
      public Message(object messageID, object messageData)
      {
        MessageID = messageID;
        MessageData = messageData;
        MachineName = Environment.MachineName;
      }

    }//End Message
    #endregion Message

    #region MessageResponse

    /// <summary>
    /// A Response, including the response result and an optinal occured exception
    /// </summary>
    public class MessageResponse
    {
      /// <summary>
      /// The return value if available
      /// </summary>
      public Message Result{ get; private set; }

      /// <summary>
      /// The occured exception if one occured
      /// </summary>
      public Exception Exception { get; private set; }

      /// <summary>
      /// Creates a new message response instance
      /// </summary>
      /// <param name="result">The message returned as a result</param>
      public MessageResponse(Message result)
      {
        Result = result;
      }//End MessageResponse

      /// <summary>
      /// Creates a new message response with an error occured
      /// </summary>
      /// <param name="result">The message returned as a result</param>
      /// <param name="exception">The occured exception</param>
      public MessageResponse(Message result, Exception exception)
      {
        Result = result;
        Exception = exception;
      }//End MessageResponse


    }//End MessageResponse
    #endregion MessageResponse

    #region Communication handling

    private Thread InitConnectionThread = null;
    private Thread PingThread = null;
    private bool m_StopRequested = false;

    private ClientCommunication m_ClientComm = null;
    private ServerCommunication m_ServerComm = null;

    private bool m_ClientCommConnected = false;
    public bool IsConnected
    {
      get
      {
        return m_ClientCommConnected;
      }
      set
      {
        m_ClientCommConnected = value;
      }
    }

    /// <summary>
    /// A delegate for handling data required by the communication
    /// </summary>
    /// <param name="socketHandle">The handle to the socket who sent the message</param>
    /// <param name="message">The message sent</param>
    /// <returns>Response data</returns>
    public delegate MessageResponse ReceiveDataCallback(IntPtr socketHandle, Message message);

    /// <summary>
    /// a delegate, called if a outgoing message gets a response
    /// </summary>
    /// <param name="message">The answered message</param>
    /// <param name="InfoObj">a object, send with the message to give a callback context</param>
    public delegate void AnswerCallback(MessageResponse message, Object InfoObj);
    
    private ReceiveDataCallback m_callBack = null;

    private SortedDictionary<string, Message> m_ResultQueue = new SortedDictionary<string, Message>();
    private static int s_WaitID = 0;
    private static object s_LockWaitID = new object();
    private static object s_LockResultQueue = new object();
    private static object s_LockPendingMessages = new object();

    private SortedDictionary<int, PendingMessage> m_PendingMessages = new SortedDictionary<int, PendingMessage>();
    private DateTime m_LastPongReceived = DateTime.MinValue;

    public class ConnectedEventArgs : EventArgs
    {
      public Socket mSocket { get; private set; }
      public ConnectedEventArgs(Socket DataSocket)
      {
        mSocket = DataSocket;
      }//End ConnectedEventArgs
    }//End ConnectedEventArgs

    public delegate void ConnectedEventHandler(object sender, ConnectedEventArgs e);
    public event ConnectedEventHandler Connected;
    public delegate void DisconnectedEventHandler(object sender, ConnectedEventArgs e);
    public event DisconnectedEventHandler Disconnected;

    protected void OnConnected(ConnectedEventArgs e)
    {
      if (Connected != null)
        Connected(this, e);
    }//End OnConnected

    protected void OnDisconnected(ConnectedEventArgs e)
    {
      if (Disconnected != null)
        Disconnected(this, e);
    }//End OnDisconnected


    /// <param name="serverHostName">The Host name or IP Address of the Host to connect to</param>
    /// <param name="port">The Port to connect to</param>
    /// <param name="callBack">Method called on new data</param>
    public void InitializeConnection(String serverHostName, Int32 port, ReceiveDataCallback callBack)
    {
      InitializeConnection(serverHostName, port, callBack, false);
    }//End InitializeConnection

    /// <param name="serverHostName">The Host name or IP Address of the Host to connect to</param>
    /// <param name="port">The Port to connect to</param>
    /// <param name="callBack">Method called on new data</param>
    /// <param name="checkConnectionByPing">Whether the connection is checked by sending pings</param>
    public void InitializeConnection(String serverHostName, Int32 port, ReceiveDataCallback callBack, bool checkConnectionByPing)
    {
      // a connect thread of an earlier call keeps its host and port: end it, a new one starts below
      if (InitConnectionThread != null)
      {
        m_StopRequested = true;
        InitConnectionThread.Join();
        InitConnectionThread = null;
      }
      m_StopRequested = false;

      if (m_ClientComm != null)
      {
        m_ClientComm.DataArrival -= new DataArrivalEventHandler(ClientComm_DataArrival);
        m_ClientComm.Connected -= new ConnectEventHandler(ClientComm_Connected);
        m_ClientComm.DisConnect -= new DisConnectEventHandler(ClientComm_DisConnect);
        m_ClientComm.Close();
        IsConnected = false;
      }

      m_ClientComm = new ClientCommunication();

      m_ClientComm.DataArrival += new DataArrivalEventHandler(ClientComm_DataArrival);
      m_ClientComm.Connected += new ConnectEventHandler(ClientComm_Connected);
      m_ClientComm.DisConnect += new DisConnectEventHandler(ClientComm_DisConnect);

      m_callBack = callBack;

      if (InitConnectionThread == null)
      {
        InitConnectionThread = new Thread(_InitializeConnection);
        InitConnectionThread.IsBackground = true;
        InitConnectionThread.Start(new Object[] { serverHostName, port });
      }

      //============
      if (checkConnectionByPing && PingThread == null)
      {
        PingThread = new Thread(TestConnectionWithSendPing);
        PingThread.IsBackground = true;
        PingThread.Start();
      }
      else if(!checkConnectionByPing && PingThread != null)
      {
        try
        {
          PingThread.Abort();
          PingThread = null;
        }
        catch
        { }
      }
      //============

    }//End InitializeConnection

    private void _InitializeConnection(Object objParameter)
    {
      Object[] ParamObj = objParameter as Object[];
      string serverHostName = ParamObj[0] as string;
      int port = Convert.ToInt32(ParamObj[1]);

      while (!m_StopRequested)
      {
        if (!IsConnected)
        {
          IsConnected = m_ClientComm.Connect(serverHostName, port);
          Thread.Sleep(250);
        }
        else
          Thread.Sleep(500);
      }
    }//End _InitializeConnection

    private void TestConnectionWithSendPing()
    {
      try
      {
        int cnt = 0;
        while (true)
        {
          if (cnt++ <= 1)
          {
            Thread.Sleep(15000);
            m_ClientComm.SendData("PING");
          }
          else
          {
            cnt = 0;
            if (m_LastPongReceived.AddSeconds(20).CompareTo(DateTime.Now) <= 0)
            {
              if (IsConnected)
              {
                m_ClientComm.Close();
                ClientComm_DisConnect(this, new DisConnectEventArgs(null));
              }
            }
          }
        }
      }
      catch (Exception)
      { }
    }

    private void ClientComm_DisConnect(object sender, DisConnectEventArgs e)
    {
      IsConnected = false;
      OnDisconnected(new ConnectedEventArgs(e.ClientSocket));
    }//End ClientComm_DisConnect

    private void ClientComm_Connected(object sender, ConnectEventArgs e)
    {
      IsConnected = true;
      OnConnected(new ConnectedEventArgs(e.ClientSocket));
    }//End ClientComm_Connected

    private void ClientComm_DataArrival(object sender, DataArrivalEventArgs e)
    {
      Thread dataRecieveThread = new Thread(ClientCommDataArrival);
      dataRecieveThread.IsBackground = true;
      dataRecieveThread.Start(e);
    }//End ClientComm_DataArrival

    private void ClientCommDataArrival(Object dataArrivalEventArgs)
    {
      DataArrivalEventArgs dArgs = dataArrivalEventArgs as DataArrivalEventArgs;

      if (string.IsNullOrEmpty(dArgs.Data))
        return;

      string Msg = Regex.Split(dArgs.Data, ClientCommunication.cTXTSep)[0];

      switch (Msg)
      {
        case "SEND":
          HandleSendClient(dArgs.DataSocket.Handle, dArgs.ByteData);
          break;

        case "RETURN":
          HandleReturn(dArgs.ByteData);
          break;

        case "PONG":
          m_LastPongReceived = DateTime.Now;
          break;
      }
    }//End ClientCommDataArrival

    private void HandleReturn(byte[] dataBuffer)
    {
      //deserialise object
      if (dataBuffer == null || dataBuffer.Length == 0)
        return;

      InternalMessage msg = DeSerializeObjectFromByteArray(dataBuffer) as InternalMessage;

      if (msg == null)
        return;

      PendingMessage pendingMessage = null;
      lock (s_LockPendingMessages)
      {
        if (m_PendingMessages.ContainsKey(msg.InternalMessageID))
        {
          pendingMessage = m_PendingMessages[msg.InternalMessageID];
          m_PendingMessages.Remove(msg.InternalMessageID);
        }
      }

      if (pendingMessage != null)
      {
        if (pendingMessage.m_CallbackFunction != null)
        {
          pendingMessage.m_CallbackFunction(new MessageResponse(msg.m_Message), pendingMessage.InfoObj);
        }
      }
    }//End HandleReturn

    //client
    private void HandleSendClient(IntPtr socketHandle, byte[] dataBuffer)
    {
      if (dataBuffer == null || dataBuffer.Length == 0)
        return;

      //callback set?
      if (m_callBack==null)
        return;

      //deserialise object
      InternalMessage msg = DeSerializeObjectFromByteArray(dataBuffer) as InternalMessage;

      if (msg == null)
        return;

      
      //Response Message
      MessageResponse responseMessage = m_callBack(socketHandle, msg.m_Message);

      Message responseMessageData = null;
      if (responseMessage != null)
        responseMessageData = (Message)responseMessage.Result;

      //Response
      byte[] buffer = SerializeObjectToByteArray(new InternalMessage(msg.InternalMessageID, responseMessageData, TimeSpan.MinValue));

      m_ClientComm.SendByteData("RETURN", buffer);
    }//End HandleSendClient



    /// <summary>
    /// Initalized listening for client applications.
    /// </summary>
    /// <remarks>The client applications can connect to the given port number</remarks>
    /// <param name="Port">The port number to listen on</param>
    /// <param name="callBack">Method called on new data</param>
    public void InitializeListening(Int32 Port, ReceiveDataCallback callBack)
    {
      if (m_ServerComm != null)
      {
        m_ServerComm.DataArrival -= new DataArrivalEventHandler(ServerComm_DataArrival);
        m_ServerComm.Connect -= new ConnectEventHandler(ServerComm_Connect);
        m_ServerComm.DisConnect -= new DisConnectEventHandler(ServerComm_DisConnect);
      }

      m_ServerComm = new ServerCommunication();

      m_ServerComm.DataArrival += new DataArrivalEventHandler(ServerComm_DataArrival);
      m_ServerComm.Connect += new ConnectEventHandler(ServerComm_Connect);
      m_ServerComm.DisConnect += new DisConnectEventHandler(ServerComm_DisConnect);

      m_callBack = callBack;

      m_ServerComm.ListenOnPort(Port);
    }//End InitializeListening

    private void ServerComm_DisConnect(object sender, DisConnectEventArgs e)
    {
      OnDisconnected(new ConnectedEventArgs(e.ClientSocket));
    }//End ServerComm_DisConnect

    private void ServerComm_Connect(object sender, ConnectEventArgs e)
    {
      OnConnected(new ConnectedEventArgs(e.ClientSocket));
    }//End ServerComm_Connect

    private void ServerComm_DataArrival(object sender, DataArrivalEventArgs e)
    {
      Thread dataRecieveThread = new Thread(ServerCommDataArrival);
      dataRecieveThread.IsBackground = true;
      dataRecieveThread.Start(e);
    }//End ServerComm_DataArrival

    private void ServerCommDataArrival(Object dataArrivalEventArgs)
    {
      DataArrivalEventArgs dArgs = dataArrivalEventArgs as DataArrivalEventArgs;

      if (string.IsNullOrEmpty(dArgs.Data))
        return;

      string Msg = Regex.Split(dArgs.Data, ClientCommunication.cTXTSep)[0];

      switch (Msg)
      {
        case "SEND":
          HandleSendServer(dArgs.DataSocket, dArgs.ByteData);
          break;

        case "RETURN":
          HandleReturn(dArgs.ByteData);
          break;

        case "PING":
          m_ServerComm.SendData(dArgs.DataSocket, "PONG");
          break;
      }
    }//End ServerCommDataArrival

    //server
    private void HandleSendServer(Socket socket, byte[] dataBuffer)
    {
      if (dataBuffer == null || dataBuffer.Length == 0)
        return;

      //callback set?
      if (m_callBack == null || socket == null)
        return;

      //deserialise object
      InternalMessage msg = DeSerializeObjectFromByteArray(dataBuffer) as InternalMessage;

      if (msg == null)
        return;


      //Response Message
      MessageResponse responseMessage = m_callBack(socket.Handle, msg.m_Message);

      Message responseMessageData = null;
      if (responseMessage != null)
        responseMessageData = (Message)responseMessage.Result;

      //Response
      byte[] buffer = SerializeObjectToByteArray(new InternalMessage(msg.InternalMessageID, responseMessageData, TimeSpan.MinValue));

      m_ServerComm.SendByteData(socket, "RETURN", buffer);
    }//End HandleSendServer
    
    /// <summary>
    /// Stops the communication.
    /// </summary>
    public void Stop()
    {
      m_StopRequested = true;
      if (m_ClientComm != null)
        m_ClientComm.Close();
      if (m_ServerComm != null)
        m_ServerComm.CloseSockets();
    }//End Stop

    #endregion

    #region Usage

    /// <summary>
    /// Sends a Message to all connected applications (on client conncetion, to the server). Fire & Forget
    /// </summary>
    /// <param name="messageID">The ID of the message (with this infomation, the reciever knows what to do with the data pressent)</param>
    /// <param name="messageData">The data of the message</param>
    public void SendData(Object messageID, Object messageData)
    {
      SendData(new Message(messageID, messageData), null);
    }//End SendData

    /// <summary>
    /// Sends a Message to all connected applications (on client conncetion, to the server). Fire & Forget
    /// </summary>
    /// <param name="message">The message</param>
    public void SendData(Message message)
    {
      SendData(message, null);
    }//End SendData


    /// <summary>
    /// Sends a Message to all connected applications (on client conncetion, to the server). A call back function handles the answer
    /// </summary>
    /// <param name="message">The message</param>
    /// <param name="callbackFunction">a delegate function to call when a response arrives</param>
    public void SendData(Message message, AnswerCallback callbackFunction)
    {
      SendData(message, null, callbackFunction, IntPtr.Zero, TimeSpan.MaxValue);
    }//End SendData

    /// <summary>
    /// Sends a Message to a client. (on the server connection, to all connected client apps). A call back function handles the answer
    /// </summary>
    /// <param name="socketHandle">The SocketHandle of the specific client socket, or 0 to use an available one</param>
    /// <param name="message">The message</param>
    /// <param name="callbackFunction">a delegate function to call when a response arrives</param>
    public void SendData(IntPtr socketHandle, Message message, AnswerCallback callbackFunction)
    {
      SendData(message, null, callbackFunction, socketHandle, TimeSpan.MaxValue);
    }//End SendData

    /// <summary>
    /// Sends a Message to a client. (on the server connection, to all connected client apps). Fire & Forget
    /// </summary>
    /// <param name="socketHandle">The SocketHandle of the specific client socket, or 0 to use an available one</param>
    /// <param name="message">The message</param>
    public void SendData(IntPtr socketHandle, Message message)
    {
      SendData(message, null, null, socketHandle, TimeSpan.MaxValue);
    }//End SendData

    /// <summary>
    /// Sends a Message. A call back function handles the answer
    /// </summary>
    /// <param name="message">Message</param>
    /// <param name="InfoObj">This parameter is returned in the callbackFunction in its parameter "InfoObj"</param>
    /// <param name="callbackFunction">a delegate function to call when a response arrives</param>
    /// <param name="SocketHandle">The Socket to send to, 0 if no special socket</param>
    /// <param name="timeout">How long to wait before timeouting, set to TimeSpan.MinValue to short the wait to 0.</param>
    public void SendData(Message message, Object InfoObj, AnswerCallback callbackFunction, IntPtr SocketHandle, TimeSpan timeout)
    {
      PendingMessage pendingMessage = new PendingMessage(callbackFunction, InfoObj, message);

      byte[] buffer = SerializeObjectToByteArray(new InternalMessage(pendingMessage.InternalMessageID, message, timeout));

      lock (s_LockPendingMessages)
      {
        m_PendingMessages.Add(pendingMessage.InternalMessageID, pendingMessage);
      }

      Thread waitThread = new Thread(WaitForTimeout);
      waitThread.Start(new object[] { pendingMessage.InternalMessageID, timeout });

      //Send
      if (m_ServerComm != null)
      {
        if (SocketHandle == IntPtr.Zero)
          m_ServerComm.SendByteData("SEND", buffer);
        else
          m_ServerComm.SendByteData(SocketHandle, "SEND", buffer);
      }
      else if (m_ClientComm != null)
        m_ClientComm.SendByteData("SEND", buffer);
    }//End SendData

    private void WaitForTimeout(Object objData)
    {
      if (objData == null)
        return;

      object[] paramData = objData as object[];
      if (paramData == null || paramData.Length != 2)
        return;

      int internalMessageID = Convert.ToInt32(paramData[0]);
      TimeSpan timeout = (TimeSpan)paramData[1];
      if (timeout == TimeSpan.MaxValue) // no time-out: wait for the answer
        return;
      if (timeout != TimeSpan.MinValue)
        Thread.Sleep(timeout);

      lock (s_LockPendingMessages)
      {
        if (m_PendingMessages.ContainsKey(internalMessageID))
        {
          if (m_PendingMessages[internalMessageID].m_CallbackFunction != null)
            m_PendingMessages[internalMessageID].m_CallbackFunction(new MessageResponse(m_PendingMessages[internalMessageID].message, new Exception("TIMEOUT")), m_PendingMessages[internalMessageID].InfoObj);

          m_PendingMessages.Remove(internalMessageID);
        }
      }
    }//End WaitForTimeout

    private static string GetNextWaitID()
    {
      lock (s_LockWaitID)
      {
        s_WaitID++;
        int currentThread = Thread.CurrentThread.ManagedThreadId;
        return currentThread.ToString() + "-" + s_WaitID.ToString();
      }
    }//End GetNextWaitID


    private class WaitforDataClass
    {
      public string ID = "";
      public AutoResetEvent AutoEvent;
    }//End WaitforDataClass

    /// <summary>
    /// Sends a Message and waits for the answer, the watining function itself is blocking
    /// </summary>
    /// <param name="targetSocketHandle">The handle of the socket to send to, 0 if no special socket</param>
    /// <param name="message">Message</param>
    /// <param name="timeOut">How long to wait for the results(data) to arrive</param>
    /// <returns>The result, or the exception (timeout)</returns>
    public MessageResponse SendDataAndWaitForAnswer(IntPtr targetSocketHandle, Message message, TimeSpan timeOut)
    {
      AutoResetEvent autoEvent = new AutoResetEvent(false);
      WaitforDataClass infoObj = new WaitforDataClass();
      infoObj.AutoEvent = autoEvent;
      infoObj.ID = GetNextWaitID();

      SendData(message, infoObj, WaitForAnswer, targetSocketHandle, TimeSpan.MaxValue);

      autoEvent.WaitOne(timeOut);

      //return result or timeout
      lock (s_LockResultQueue)
      {
        if (m_ResultQueue.ContainsKey(infoObj.ID))
        {
          MessageResponse res = new MessageResponse(m_ResultQueue[infoObj.ID]);
          m_ResultQueue.Remove(infoObj.ID);

          return res;
        }
      }

      return new MessageResponse(message, new Exception("TIMEOUT"));
    }//End SendDataAndWaitForAnswer

    
    /// <summary>
    /// Sends a Message and waits for the answer, the waiting function itself is blocking, on default the SERVER connection is used.
    /// </summary>
    /// <param name="message">Message</param>   
    /// <param name="timeOut">How long to wait for the results(data) to arrive</param>
    /// <returns>The result, or the exception (timeout)</returns>
    public MessageResponse SendDataAndWaitForAnswer(Message message, TimeSpan timeOut)
    {
      return SendDataAndWaitForAnswer(IntPtr.Zero, message, timeOut);
    }//End SendDataAndWaitForAnswer



    private void WaitForAnswer(MessageResponse message, Object InfoObj)
    {
      if (InfoObj != null)
      {
        WaitforDataClass infoObj = InfoObj as WaitforDataClass;

        if (infoObj == null)
          return;

        lock (s_LockResultQueue)
        {
          if (!m_ResultQueue.ContainsKey(infoObj.ID))
            m_ResultQueue.Add(infoObj.ID, message.Result);
        }

        if (infoObj != null)
        {
          if (infoObj.AutoEvent != null)
            infoObj.AutoEvent.Set();
        }
      }
    }//End WaitForAnswer



    /// <summary>
    /// Is there a socket active?
    /// </summary>
    /// <returns>false if there is none</returns>
    public bool HasConnectedSockets()
    {
      if (m_ServerComm == null)
        return false;
      return m_ServerComm.HasConnectedSockets();
    }//End HasConnectedSockets

    /// <summary>
    /// Gets a value indicating whether the specified Socket object is connected
    /// </summary>
    /// <param name="sockethandle">The handle of the socket to test</param>
    /// <returns>True is the socket is connected</returns>
    public bool IsSocketConnected(IntPtr sockethandle)
    {
      if (m_ServerComm == null)
        return false;
      return m_ServerComm.IsSocketConnected(sockethandle);
    }//End IsSocketConnected()



    #endregion

    #region Message queue info classes

    /// <summary>
    /// Helper class holding information about pending messages
    /// </summary>
    private class PendingMessage
    {
      /// <summary>
      /// a object, send with the message to give a callback context
      /// </summary>
      public object InfoObj;

      /// <summary>
      /// Gets the message id of the pending message
      /// </summary>
      public int InternalMessageID { get; private set; }

      /// <summary>
      /// The delegate, called if a outgoing message gets a response
      /// </summary>
      public CopyShopManager_CommunicationFramework.AnswerCallback m_CallbackFunction { get; private set; }

      public Message message;
      
      /// <summary>
      /// Creates a new instance of the pending message
      /// </summary>
      /// <param name="callbackFunction">The function that is called on fetching a response</param>
      /// <param name="infoObj">a object, send with the message to give a callback context</param>
      /// <param name="message">The message sent</param>
      public PendingMessage(CopyShopManager_CommunicationFramework.AnswerCallback callbackFunction, object infoObj, Message message)
      {
        InternalMessageID = GetMessageID();
        InfoObj = infoObj;

        m_CallbackFunction = callbackFunction;

        this.message = message;
      }//End PendingMessage

      private static object m_LockObj = new object();
      private static int m_LastMessageID = 0;
      private int GetMessageID()
      {
        lock (m_LockObj)
        {
          m_LastMessageID++;
          if (m_LastMessageID > 400000000)
            m_LastMessageID = 0;
          return m_LastMessageID;
        }
      }//End GetMessageID
    };//End PendingMessage

    /// <summary>
    /// Helper class holding information that is sent over the wire.
    /// </summary>
    /// <remarks>
    /// The information is not visible in the external world
    /// </remarks>
    [Serializable]
    private class InternalMessage
    {
      /// <summary>
      /// Message send over the wire
      /// </summary>
      public Message m_Message { get; set; }
      /// <summary>
      /// a unique id of the message
      /// </summary>
      public int InternalMessageID { get; set; }
      /// <summary>
      /// The counterpart will use this to find out how long it should wait for a message
      /// </summary>
      public TimeSpan TimeOut { get; private set; }
      /// <summary>
      /// Creates a new internal message
      /// </summary>
      /// <param name="internalMessageID">a unique id of the message</param>
      /// <param name="message">message send over the wire</param>
      /// <param name="timeOut">The counterpart will use this to find out how long it should wait for a message</param>
      public InternalMessage(int internalMessageID, Message message, TimeSpan timeOut)
      {
        InternalMessageID = internalMessageID;
        m_Message = message;
        TimeOut = timeOut;
      }
    };//End InternalMessage

    #endregion


    #region Socket-Serialisation

    public static object DeSerializeObjectFromByteArray(byte[] SerializedObjectByteArray)
    {
      try
      {
        if (SerializedObjectByteArray != null)
        {
          MemoryStream stMemstream = new MemoryStream(2048);

          stMemstream.Write(SerializedObjectByteArray, 0, SerializedObjectByteArray.Length);
          stMemstream.Position = 0;
          BinaryFormatter binFormatter = new BinaryFormatter();
          binFormatter.Binder = new DataTypesBinder(typeof(InternalMessage), typeof(Message));

          Object objDeserialisedObject = binFormatter.Deserialize(stMemstream);
          stMemstream.Close();

          return objDeserialisedObject;
        }
        else
          return null;
      }
      catch 
      {
        return null;
      }
    }//End DeSerializeObjectFromByteArray


    public static byte[] SerializeObjectToByteArray(object SerialisierndesObjekt)
    {
      try
      {
        if (SerialisierndesObjekt != null)
        {
          BinaryFormatter BinForm = new BinaryFormatter();
          MemoryStream stMemstream = new MemoryStream(2048);

          BinForm.Serialize(stMemstream, SerialisierndesObjekt);

          byte[] returnArr = new byte[stMemstream.Length];
          stMemstream.Position = 0;
          stMemstream.Read(returnArr, 0, (int)stMemstream.Length);
          stMemstream.Close();

          return returnArr;
        }// ende wenn Objekt != null
        else
          return null;
      }// endTry
      catch 
      {
        return null;
      }
    }//End SerializeObjectToByteArray

    #endregion

  }//End CopyShopManager_CommunicationFramework
}//End namespace
