/*
 * Runs a TCP server that accepts clients on a port, keeps one NetworkClient per connection in a
 * synchronized list, and rebuilds framed packets from the byte stream. Each accepted socket starts
 * an asynchronous receive chain: OnDataReceived copies bytes into that client's header buffer,
 * then into a text buffer or, for byte-data packets, a second header followed by text and byte
 * buffers, and passes each complete packet to DataReceived. DataReceived either stores a
 * per-client key taken from a handshake message or decrypts the payload and raises DataArrival.
 * The send methods find the client in the same list, encrypt with its key when one is set, and
 * frame the payload through PacketHelper.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using BaseFunctions.Encryption;

namespace AdvancedTCPCommunication
{
	/// <summary>
	/// One instance owns one listening socket and every client accepted on it; callbacks run on
	/// thread-pool threads, so handlers of the three events must not assume the caller's thread.
	/// </summary>
	public class ServerCommunication
	{
		#region "Socket specific code."

		/// <summary>
		/// Raised once per complete, decoded packet, from the receive thread.
		/// </summary>
		public event DataArrivalEventHandler DataArrival;
				
		/// <summary>
		/// Raised after the client's entry has been removed from SocketArray, and also when no
		/// entry matched.
		/// </summary>
		public event DisConnectEventHandler DisConnect;

		/// <summary>
		/// Raised on accept when UseEncryption is false, otherwise only after the client's key
		/// handshake succeeds.
		/// </summary>
		public event ConnectEventHandler Connect;

		/// <summary>
		/// Created on the first WaitForData call and then shared by the receive chains of every
		/// client.
		/// </summary>
		public AsyncCallback pfnWorkerCallBack;
		private Socket m_mainSocket;	
		/// <summary>
		/// Holds NetworkClient entries; most readers iterate a ToArray snapshot so removals during
		/// a loop do not break enumeration.
		/// </summary>
		private ArrayList SocketArray = ArrayList.Synchronized(new ArrayList()); // connects, disconnects and sends come on different threads
		/// <summary>
		/// Both the packet header and the extra byte-data header are exactly this many bytes; the
		/// position counters are compared against it to know when a header is complete.
		/// </summary>
		private int cHeaderLength = 20;

		/// <summary>
		/// A new instance is created for every BeginReceive, so each pending read has its own
		/// buffer and knows which socket it belongs to.
		/// </summary>
		private class SocketPacket
		{
			public Socket m_currentSocket;
			/// <summary>
			/// One read returns at most 8192 bytes; longer packets span several reads, and the
			/// partial state lives in NetworkClient rather than here.
			/// </summary>
			public byte[] dataBuffer = new byte[8192];
		}

		/// <summary>
		/// This string is used if Single Connections are opened and traffic is multiplexed. Otherwise set it to String.Empty.
		/// </summary>
    public static String cTXTSep = @">--<";
    /// <summary>
    /// This string should be used as TXTEnd for this class.
    /// </summary>
    public String cTXTEnd = @"<-->";

    /// <summary>
    /// Set this flag to true to use encryption.
    /// </summary>
    public bool UseEncryption = false;

    // Placeholder salt, replace with the real value.
    private byte[] SaltBytes = new byte[37];

    // Placeholder salt, replace with the real value.
    private byte[] SaltBytesInit = new byte[29];

    // Placeholder init vector, replace with the real value.
    private byte[] initVectorBytes = new byte[16];

    // Placeholder init vector, replace with the real value.
    private byte[] initVectorBytesInit = new byte[16];

		/// <summary>
		/// Called only from DataReceived, on the receive thread of the client that sent the packet.
		/// </summary>
		protected void OnDataArrival(DataArrivalEventArgs e)
		{
			if (DataArrival!=null)
				DataArrival(this, e);
		}
		/// <summary>
		/// Clears the first entry whose socket matches and removes it; the lock is held for the
		/// whole loop so concurrent Add or Remove calls cannot shift indexes mid-scan.
		/// </summary>
		protected void OnDisConnect(DisConnectEventArgs e)
		{
			lock (SocketArray.SyncRoot)
			for (int i=0; i<SocketArray.Count; i++)
			{
				NetworkClient worknc = SocketArray[i] as NetworkClient;
				if (worknc != null)
				{
					if (worknc.ClientSocket == e.ClientSocket)
					{
						worknc.DataBuffer = null;
						worknc.DataBufferPos = 0;

						worknc.HeaderBuffer = null;
						worknc.HeaderPos = 0;

            worknc.ByteHeaderBuffer = null;
            worknc.ByteHeaderPos = 0;

            worknc.ByteDataBuffer = null;
            worknc.ByteDataBufferPos = 0;

						// Removing inside an indexed loop is fine here only because of the break
						// that follows.
						SocketArray.Remove(worknc);
						break;
					}
				}
			}

			// The event fires whether or not an entry was found, so handlers may see the same
			// socket twice.
			if (DisConnect!=null)
				DisConnect(this, e);
		}

    protected void OnConnect(ConnectEventArgs e)
    {
      if (Connect != null)
        Connect(this, e);
    }

		/// <summary>
		/// Binds to every IPv4 interface with a backlog of 16 and starts the accept chain; each
		/// OnClientConnect call re-arms the next accept. Errors go back to the caller.
		/// </summary>
		public void ListenOnPort(int Port)
		{
			try
			{
				// Create mainSocket
				m_mainSocket = new Socket(AddressFamily.InterNetwork, 
					SocketType.Stream, ProtocolType.Tcp);

				IPEndPoint ipLocal = new IPEndPoint (IPAddress.Any, Port);
				// Bind to local IP Address
				m_mainSocket.Bind(ipLocal);
				//Start listening
				m_mainSocket.Listen(16);
				// Create the call back for any client connections...
				m_mainSocket.BeginAccept(new AsyncCallback(OnClientConnect), m_mainSocket);

			}
			catch(Exception ex)
			{
				// Setup failures are rethrown to the caller of ListenOnPort.
				throw ex;
			}
		}

		/// <summary>
		/// Completes one accept, registers the client and starts its reads, then arms the next
		/// accept so the server keeps taking connections.
		/// </summary>
		private void OnClientConnect(IAsyncResult asyn)
		{
			Socket workerSocket = null;
			try
			{
				workerSocket = m_mainSocket.EndAccept (asyn);
        // The entry must exist before WaitForData, or the first OnDataReceived would find no
        // NetworkClient for the socket.
        SocketArray.Add(new NetworkClient(workerSocket));
				WaitForData(workerSocket);
        // With encryption the Connect event is deferred until DataReceived accepts the client's
        // key message.
        if (!UseEncryption)
        {
          OnConnect(new ConnectEventArgs (workerSocket));
        }
			}
		    catch (System.ObjectDisposedException )
		    {
				// CloseSockets closing m_mainSocket makes EndAccept throw ObjectDisposedException;
				// the accept is still re-armed when the field is set.
				try{
          if (m_mainSocket != null)
					  m_mainSocket.BeginAccept(new AsyncCallback(OnClientConnect),null);
				}catch{}

			    if ( workerSocket != null)
			      OnDisConnect(new DisConnectEventArgs(workerSocket));
		    }
			catch(Exception )
			{
				try
				{
					m_mainSocket.BeginAccept(new AsyncCallback (OnClientConnect), null);
				}
				catch{}
			}
			// Re-arms for the next client; if that fails, the client just accepted is reported as
			// disconnected and dropped from the list.
			try
			{
				// Wait for the next client connection
				m_mainSocket.BeginAccept(new AsyncCallback (OnClientConnect), null);
			}
			catch(Exception) 
			{
				if (workerSocket != null)
          OnDisConnect(new DisConnectEventArgs(workerSocket));
			}
		}

    /// <summary>
    /// Starts one asynchronous read; any failure is swallowed, so a socket whose BeginReceive
    /// throws simply stops being read.
    /// </summary>
    private void WaitForData(System.Net.Sockets.Socket soc)
    {
      try
      {
        if (pfnWorkerCallBack == null)
        {
          pfnWorkerCallBack = new AsyncCallback(this.OnDataReceived);
        }

        SocketPacket theSocPkt = new SocketPacket();
        theSocPkt.m_currentSocket = soc;
        // Start listening to the data asynchronously
        soc.BeginReceive(theSocPkt.dataBuffer, 0, theSocPkt.dataBuffer.Length,
                    SocketFlags.None,
                    pfnWorkerCallBack,
                    theSocPkt);
      }
      catch { }
    }
    		
    /// <summary>
    /// Reassembles packets across reads. Example: one read of 50 bytes holding a 20-byte header
    /// that announces a 30-byte Data body fills the header (i=20), allocates 30 bytes, copies them
    /// (i=50), calls DataReceived and leaves the loop. If only 12 bytes arrive, HeaderPos becomes
    /// 12, the read is re-armed, and the next read copies the other 8.
    /// </summary>
    private void OnDataReceived(IAsyncResult asyn)
		{
      Socket workerSocket = null;

			try
      {
        SocketPacket resultSP = (SocketPacket)asyn.AsyncState;
        workerSocket = resultSP.m_currentSocket;
				NetworkClient worknc = null;
				// Zero bytes means the peer closed the connection in an orderly way.
				int iRx = workerSocket.EndReceive (asyn);

        
        // no bytes received
				if ( iRx == 0)
				{
					OnDisConnect(new DisConnectEventArgs(workerSocket));
					return;
				}

				// Scans a snapshot so a concurrent OnDisConnect cannot change the list during
				// enumeration.
				foreach (NetworkClient nc in SocketArray.ToArray())
				{
					if (nc != null
						&& nc.ClientSocket == workerSocket)
					{
						worknc = nc;
						break;
					}
				}

				// One read can hold the end of one packet and the start of others, so the loop
				// runs until every received byte is consumed.
				int i = 0;
				while (i != iRx)
				{
					if (worknc.HeaderPos != cHeaderLength) // we haven't read the header yet
					{
						if (worknc.HeaderBuffer == null)
              worknc.HeaderBuffer = new byte[cHeaderLength];

            // Takes only what the header still needs: with HeaderPos 12 and 40 unread bytes, len
            // is min(8, 40) = 8.
            int len = Math.Min(cHeaderLength - worknc.HeaderPos, iRx - i);
            Array.Copy(resultSP.dataBuffer, i, worknc.HeaderBuffer, worknc.HeaderPos, len);
							
						i += len;
						worknc.HeaderPos += len;
						if (worknc.HeaderPos != cHeaderLength)
						{
							WaitForData(resultSP.m_currentSocket);
							return;
						}

              // The header gives the body length and sets DataIdentifier; a Data body is allocated
              // now, while ByteData waits for its second header before allocating anything.
              Int32 bodyLength = PacketHelper.GetTotalPackageLength(worknc.HeaderBuffer, out worknc.DataIdentifier);
			        if (worknc.DataIdentifier == DataIdentifierEnum.Data)
			        {
                worknc.DataBuffer = new byte[bodyLength];
			        }
					}

          if (worknc.DataIdentifier == DataIdentifierEnum.Data)
          {
            // Copies no more than the body still lacks, so bytes of a following packet stay in the
            // receive buffer for the next loop pass.
            int len = Math.Min(iRx - i, (worknc.DataBuffer.Length - worknc.DataBufferPos));
            Array.Copy(resultSP.dataBuffer, i, worknc.DataBuffer, worknc.DataBufferPos, len);
            worknc.DataBufferPos += len;
            i += len;
            
					  // check if done
					  if (worknc.DataBufferPos == worknc.DataBuffer.Length)
					  {
						  // Resetting the positions before DataReceived makes the next iteration
						  // treat the remaining bytes as a new header.
						  worknc.DataBufferPos = 0;
						  worknc.HeaderPos = 0;
              worknc.ByteDataBufferPos = 0;
              worknc.ByteHeaderPos = 0;
              
						  DataReceived(worknc.DataBuffer, worknc, worknc.DataBuffer.Length);
              // The loop condition ends processing when i reaches iRx, after which the read is
              // re-armed at the bottom.
              continue; // always read out the whole buffer of the socket!
					  }
					  else
					  {
						  WaitForData(resultSP.m_currentSocket);
              return;
					  }
          }
          else if (worknc.DataIdentifier == DataIdentifierEnum.ByteData)
          {
            // A ByteData packet carries a second 20-byte header right after the first; it is
            // filled the same way, resuming across reads.
            if (worknc.ByteHeaderPos != cHeaderLength) // we haven't read the byte header yet
            {
              if (worknc.ByteHeaderBuffer == null)
                worknc.ByteHeaderBuffer = new byte[cHeaderLength];

              int len = Math.Min(cHeaderLength - worknc.ByteHeaderPos, iRx - i);
              Array.Copy(resultSP.dataBuffer, i, worknc.ByteHeaderBuffer, worknc.ByteHeaderPos, len);

              i += len;
              worknc.ByteHeaderPos += len;
              if (worknc.ByteHeaderPos != cHeaderLength)
              {
                WaitForData(resultSP.m_currentSocket);
                return;
              }

              // The total comes from the first header and the text length from the second; the
              // byte part gets the remainder less 10. Example: total 100, text 40 gives a 50-byte
              // ByteDataBuffer.
              Int32 totalLength = PacketHelper.GetTotalPackageLength(worknc.HeaderBuffer, out worknc.DataIdentifier);
              Int32 dataLength = PacketHelper.GetDataPackageLength(worknc.ByteHeaderBuffer);
              worknc.DataBuffer = new byte[dataLength];
              worknc.ByteDataBuffer = new byte[totalLength - dataLength - 10];
            }

            // Caps the copy at what is left of both the text and byte parts together, so bytes of
            // the next packet are not consumed.
            int lenn = Math.Min(iRx - i, (worknc.DataBuffer.Length - worknc.DataBufferPos) + (worknc.ByteDataBuffer.Length - worknc.ByteDataBufferPos));

            // The text part is always filled before any byte data is copied.
            if (worknc.DataBufferPos != worknc.DataBuffer.Length) // Text data not fully received
            {
              int len = Math.Min(lenn, worknc.DataBuffer.Length - worknc.DataBufferPos);
              Array.Copy(resultSP.dataBuffer, i, worknc.DataBuffer, worknc.DataBufferPos, len);
              worknc.DataBufferPos += len;
              i += len;

              if (iRx == i && worknc.DataBufferPos != worknc.DataBuffer.Length) // no data left, wait for data
              {
                WaitForData(resultSP.m_currentSocket);
                return;
              }

              // Once text is complete, lenn is recomputed against the byte part alone.
              lenn = Math.Min(iRx - i, worknc.ByteDataBuffer.Length - worknc.ByteDataBufferPos); // remaining length of bytedata
            }

              // Also runs when the text was already complete on entry, using the lenn from the
              // combined cap.
              Array.Copy(resultSP.dataBuffer, i, worknc.ByteDataBuffer, worknc.ByteDataBufferPos, lenn);
              worknc.ByteDataBufferPos += lenn;
              i += lenn;

						  // check if done
						  if (worknc.ByteDataBufferPos == worknc.ByteDataBuffer.Length)
						  {
							  // Positions are reset before the handler runs so the loop can go on
							  // to a following packet in the same read.
							  worknc.DataBufferPos = 0;
							  worknc.HeaderPos = 0;
                worknc.ByteDataBufferPos = 0;
                worknc.ByteHeaderPos = 0;

							  DataReceived(worknc.DataBuffer, worknc, worknc.DataBuffer.Length, worknc.ByteDataBuffer);
						  }
						  else
						  {
							  WaitForData(resultSP.m_currentSocket);
                return;
						  }
					  
          }
				}
				// Reached only when every byte of this read was consumed on a packet boundary;
				// keeps the receive chain alive.
				WaitForData(resultSP.m_currentSocket);
			}
			catch (ObjectDisposedException)
			{
				// A closed socket is only logged; no DisConnect event is raised on this path.
				CommLogWriter.Instance.WriteLog("OnDataReceived: Socket has been closed", "", CommLogWriter.CommLogFileType.CommunicationDebugLog);
			}
			catch
			{
        // Any other failure, including a missing NetworkClient entry, is treated as a disconnect.
        if (workerSocket != null)
          OnDisConnect(new DisConnectEventArgs(workerSocket));
			}
		}

    /// <summary>
    /// Decodes the whole body as UTF-8. With UseEncryption, a message starting with the handshake
    /// prefix carries the client's key, encrypted with the init salt and vector; success raises
    /// Connect, failure leaves PrivateKey null. Other messages are decrypted with the client's key
    /// when it has one, then raised as DataArrival.
    /// </summary>
    private void DataReceived(byte[] DataBuffer, NetworkClient worknc, int Length)
    {
      String DataString = System.Text.Encoding.UTF8.GetString(DataBuffer);
      
      if (UseEncryption && DataString.StartsWith("_SET_ENCRYPTION_:"))
      {
        try
        {
          // Only the field after the first colon is used; anything after a further colon is
          // dropped.
          String[] modifyResult = DataString.Split(':');
          worknc.PrivateKey = RijndaelSimple.Decrypt(modifyResult[1], "INIT_PASSPHRASE_PLACEHOLDER", SaltBytesInit,
                                               "MD5", 1, initVectorBytesInit, 128);

          if (UseEncryption)
          {
            OnConnect(new ConnectEventArgs(worknc.ClientSocket));
          }

				}catch(Exception){ worknc.PrivateKey = null; }
      }
      else
      {
          try
          {
              if (worknc.PrivateKey != null) // decrypt only when there is a privatekey for the socket
              {
                  DataString = RijndaelSimple.Decrypt(DataString, worknc.PrivateKey, SaltBytes,
                                                     "MD5", 1, initVectorBytes, 128);
              }
              // The length passed on is that of the decoded string, not the Length argument.
              OnDataArrival(new DataArrivalEventArgs(worknc.ClientSocket, DataString, DataString.Length));
          }
          catch
          {
              /*for some reasons, bytestring is not longer decodable*/
          }
      }
    }

    /// <summary>
    /// Same flow as the text-only overload, with the byte payload decrypted with the same key and
    /// passed on in the event.
    /// </summary>
    private void DataReceived(byte[] DataBuffer, NetworkClient worknc, int Length, byte[] ByteDataBuffer)
    {
        String DataString = System.Text.Encoding.UTF8.GetString(DataBuffer);

        if (UseEncryption && DataString.StartsWith("_SET_ENCRYPTION_:"))
        {
            try
            {
                String[] modifyResult = DataString.Split(':');
                worknc.PrivateKey = RijndaelSimple.Decrypt(modifyResult[1], "INIT_PASSPHRASE_PLACEHOLDER", SaltBytesInit,
                                                     "MD5", 1, initVectorBytesInit, 128);

                if (UseEncryption)
                {
                    OnConnect(new ConnectEventArgs(worknc.ClientSocket));
                }

            }
            catch (Exception) { worknc.PrivateKey = null; }
        }
        else
        {
            try
            {
                if (worknc.PrivateKey != null) // decrypt only when there is a privatekey for the socket
                {
                    DataString = RijndaelSimple.Decrypt(DataString, worknc.PrivateKey, SaltBytes,
                                                        "MD5", 1, initVectorBytes, 128);
                    // Only reached when a key exists; without one the byte payload is forwarded as
                    // received.
                    ByteDataBuffer = RijndaelSimple.DecryptByteData(ByteDataBuffer, worknc.PrivateKey, SaltBytes,
                                                        "MD5", 1, initVectorBytes, 128);
                }

                OnDataArrival(new DataArrivalEventArgs(worknc.ClientSocket, DataString, DataString.Length, ByteDataBuffer));
            }
            catch
            {
                /*for some reasons, bytestring is not longer decodable*/
            }
        }
    }


    /// <summary>
		/// Tries to close the Main Listening Port and all connected Sockets.
		/// </summary>
		public void CloseSockets()
		{
			// Closes the listener first; the finally block still closes client sockets if that
			// throws.
			try
			{
				if( m_mainSocket != null )
				{
					m_mainSocket.Close ();
				}
			}
			finally
			{
				// Only clients still connected are reset and closed, but the list is cleared of
				// all entries afterwards.
				foreach(NetworkClient worknc in SocketArray.ToArray())
				{
					if( worknc.ClientSocket.Connected )
					{
            worknc.PrivateKey = null;
            worknc.DataBuffer = null;
            worknc.DataBufferPos = 0;
            worknc.HeaderBuffer = null;
            worknc.HeaderPos = 0;
            worknc.ByteHeaderBuffer = null;
            worknc.ByteHeaderPos = 0;
            worknc.ByteDataBuffer = null;
            worknc.ByteDataBufferPos = 0;

            worknc.ClientSocket.Close();
					}
				}
				SocketArray.Clear ();
			}
		}

    /// <summary>
    /// True when at least one listed socket reports Connected; Connected reflects the last socket
    /// operation, not a live probe.
    /// </summary>
    public bool HasConnectedSockets()
    {
        if (SocketArray == null || SocketArray.Count == 0) return false;
        else
        {
            foreach (NetworkClient worknc in SocketArray.ToArray())
            {
                if (worknc != null && worknc.ClientSocket != null && worknc.ClientSocket.Connected)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Matches by the operating-system handle, for callers that hold only IntPtr handles.
    /// </summary>
    public bool IsSocketConnected(IntPtr sockethandle)
    {
        if (SocketArray == null || SocketArray.Count == 0) return false;
        else
        {
            foreach (NetworkClient worknc in SocketArray.ToArray())
            {
                if (worknc != null && worknc.ClientSocket != null && worknc.ClientSocket.Handle == sockethandle && worknc.ClientSocket.Connected)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
		/// Sends data to a particular client
		/// </summary>
		/// <param name="daten">Daten</param>
		/// <param name="clientSocket">Client Socket to which data is to be send.</param>
		public void SendByteData(Socket clientSocket, String daten, byte[] byteData)
	    {
		    // Looks the client up by Socket reference and sends to the first connected match; an
		    // unknown socket sends nothing.
		    try
		    {
			    if (clientSocket == null)
				    return;

          // An empty array replaces null so the byte-data frame always has a byte part.
          if (byteData == null)
            byteData = new byte[0];

          foreach (NetworkClient worknc in SocketArray.ToArray())
          {
            if (worknc != null)
            {
              if (worknc.ClientSocket == clientSocket)
              {
                if (worknc.ClientSocket.Connected)
                {
                  // Unlike the handle-based overloads, this does not check UseEncryption, so a
                  // client without a key still gets plaintext.
                  if (worknc.PrivateKey != null) // encrypt only when private key is set
                  {
                    daten = RijndaelSimple.Encrypt(daten, worknc.PrivateKey, SaltBytes, "MD5", 1, initVectorBytes, 128);
                    byteData = RijndaelSimple.EncryptByteData(byteData, worknc.PrivateKey, SaltBytes, "MD5", 1, initVectorBytes, 128);
                  }
                  // This CreatePackage overload returns bytes directly, while the text-only one
                  // returns a string that is then UTF-8 encoded.
                  worknc.ClientSocket.Send(PacketHelper.CreatePackage(daten, byteData));
                  break;
                }
              }
            }
          }
		    }
		    catch(Exception ex)
		    {
          // Send failures are logged and not rethrown, so callers cannot tell that nothing was
          // sent.
          CommLogWriter.Instance.WriteLog(ex.Message, "SendData", CommLogWriter.CommLogFileType.CommunicationDebugLog);
		    }
	    }

    /// <summary>
		/// Sends data to a particular client
		/// </summary>
		/// <param name="daten">Daten</param>
		/// <param name="clientSocket">Client Socket to which data is to be send.</param>
		public void SendData(Socket clientSocket, String daten)
	    {
		    try
		    {
			    if (clientSocket == null)
				    return;

          // Same lookup as SendByteData: first connected entry with the same Socket reference.
          foreach (NetworkClient worknc in SocketArray.ToArray())
            {
                if (worknc != null)
                {
                    if (worknc.ClientSocket == clientSocket)
                    {
                        if (worknc.ClientSocket.Connected)
                        {
                            if (worknc.PrivateKey != null) // encrypt only when private key is set
                            {
                                daten = RijndaelSimple.Encrypt(daten, worknc.PrivateKey, SaltBytes, "MD5", 1, initVectorBytes, 128);
                            }
                            byte[] byData = System.Text.Encoding.UTF8.GetBytes(PacketHelper.CreatePackage(daten));
                            worknc.ClientSocket.Send (byData);
                            break;
                        }
                    }
                }
            }                
		    }
		    catch(Exception ex)
		    {
          CommLogWriter.Instance.WriteLog(ex.Message, "SendData", CommLogWriter.CommLogFileType.CommunicationDebugLog);
		    }
	    }

    /// <summary>
    /// Method for sending data with multiple data arguments.
    /// </summary>
    public void SendData(Socket clientSocket, string request, List<string> arguments, string separator)
    {
      // Joins request and arguments with the separator: request "GET", arguments "a" and "b",
      // separator "|" gives "GET|a|b".
      if (arguments == null || arguments.Count == 0)
      {
        this.SendData(clientSocket, request);
        return;
      }

      string data = request + separator + string.Join(separator, arguments.ToArray());
      this.SendData(clientSocket, data);

    }

    /// <summary>
		/// Sends data to a particular client
		/// </summary>
		/// <param name="daten">Daten</param>
		/// <param name="clientSocketHandle">Handle of the client socket to which data is to be send.</param>
		public void SendData(IntPtr clientSocketHandle, String daten)
		{
			try
			{
        foreach (NetworkClient worknc in SocketArray.ToArray())
        {
          if (worknc.ClientSocket.Handle == clientSocketHandle && worknc.ClientSocket.Connected)
          {
              // With UseEncryption on, a client that has not completed the key handshake is
              // skipped and the message is dropped for it.
              if (worknc.PrivateKey != null || !UseEncryption) // encrypt only when private key is set
              {
                  if (worknc.PrivateKey != null && UseEncryption)
                  {
                      daten =
                          RijndaelSimple.Encrypt(daten, worknc.PrivateKey, SaltBytes, "MD5", 1, initVectorBytes, 128);
                  }
                  byte[] byData = System.Text.Encoding.UTF8.GetBytes(PacketHelper.CreatePackage(daten));
                  worknc.ClientSocket.Send(byData);
                  break;
              }
          }
        }
			}
			catch(Exception ex)
			{
        CommLogWriter.Instance.WriteLog(ex.Message, "SendData", CommLogWriter.CommLogFileType.CommunicationDebugLog);
			}
		}

    /// <summary>
    /// Sends data to a particular client
    /// </summary>
    public void SendByteData(IntPtr clientSocketHandle, String daten, byte[] byteData)
    {
        try
        {
            foreach (NetworkClient worknc in SocketArray.ToArray())
            {
                if (worknc.ClientSocket.Handle == clientSocketHandle && worknc.ClientSocket.Connected)
                {
                    if (worknc.PrivateKey != null || !UseEncryption) // encrypt only when private key is set
                    {
                        if (worknc.PrivateKey != null && UseEncryption)
                        {
                            daten =
                                RijndaelSimple.Encrypt(daten, worknc.PrivateKey, SaltBytes, "MD5", 1, initVectorBytes, 128);

                            // A null byte payload skips byte encryption and is sent as a plain
                            // text frame below.
                            if (byteData != null)
                            {
                                byteData = RijndaelSimple.EncryptByteData(byteData, worknc.PrivateKey, SaltBytes, "MD5", 1, initVectorBytes, 128);
                            }

                        }

                        if (byteData != null)
                        {
                            worknc.ClientSocket.Send(PacketHelper.CreatePackage(daten, byteData));
                        }
                        else
                        {
                            worknc.ClientSocket.Send(
                                System.Text.Encoding.UTF8.GetBytes(PacketHelper.CreatePackage(daten)));
                        }
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            CommLogWriter.Instance.WriteLog(ex.Message, "SendData", CommLogWriter.CommLogFileType.CommunicationDebugLog);
        }
    }

		/// <summary>
		/// Sends data to all connected sockets.
		/// </summary>
		public void SendData( String daten )
		{
			try
			{
        // Broadcast; each client is sent only while it reports Connected, and an exception from
        // one send stops the rest.
        foreach( NetworkClient worknc in SocketArray.ToArray() ) {
          if( worknc.ClientSocket.Connected ) {
            // A fresh copy per client keeps one client's encrypted text from being passed to the
            // next client.
            String Temp = daten;
            if (worknc.PrivateKey != null || !UseEncryption) // encrypt only when private key is set
            {
                if (worknc.PrivateKey != null && UseEncryption)
                {
                    Temp = RijndaelSimple.Encrypt(Temp, worknc.PrivateKey, SaltBytes, "MD5", 1, initVectorBytes, 128);
                }
                byte[] byData = System.Text.Encoding.UTF8.GetBytes(PacketHelper.CreatePackage(Temp));
                worknc.ClientSocket.Send(byData);
            }

          }
        }
			}
			catch(Exception ex)
			{
        CommLogWriter.Instance.WriteLog(ex.Message, "SendData", CommLogWriter.CommLogFileType.CommunicationDebugLog);
			}
		}

    /// <summary>
    /// Sends data to all connected sockets
    /// </summary>
    public void SendByteData(String Daten, byte[] ByteData)
    {
        try
        {
            foreach (NetworkClient worknc in SocketArray.ToArray())
            {
                if (worknc.ClientSocket.Connected)
                {
                    // Per-client copies, so each client's payload is encrypted from the original
                    // values.
                    String Temp = Daten;
                    byte[] TempBytes = ByteData;
                    if (worknc.PrivateKey != null || !UseEncryption) // encrypt only when private key is set
                    {
                        if (worknc.PrivateKey != null && UseEncryption)
                        {
                            Temp = RijndaelSimple.Encrypt(Temp, worknc.PrivateKey, SaltBytes, "MD5", 1, initVectorBytes, 128);
                            TempBytes = RijndaelSimple.EncryptByteData(TempBytes, worknc.PrivateKey, SaltBytes, "MD5", 1, initVectorBytes, 128);
                        }
                        worknc.ClientSocket.Send(PacketHelper.CreatePackage(Temp, TempBytes));
                    }
                 }
            }
        }
        catch (Exception ex)
        {
            CommLogWriter.Instance.WriteLog(ex.Message, "SendData", CommLogWriter.CommLogFileType.CommunicationDebugLog);
        }
    }

    /// <summary>
    /// Sends raw data to all connected sockets.
    /// </summary>
    /// <param name="data">byte[] with raw byte data</param>
    /// <returns>true, if data could be sent</returns>
    internal bool SendRawData(byte[] data)
    {
      // Sends the bytes unframed and unencrypted to every connected client; the first failure
      // stops the loop and returns false, and an empty list still returns true.
      try
      {
        foreach (NetworkClient worknc in SocketArray.ToArray())
        {
          if (worknc.ClientSocket.Connected)
          {
            worknc.ClientSocket.Send(data);
          }
        }

        return true;
      }
      catch (Exception) 
      {
        return false;
      }

    }

    #endregion
  }
}
