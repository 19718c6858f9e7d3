/*
 * Defines the event data for connect, disconnect and data-arrival events, each carrying the socket
 * involved. Data-arrival data also carries text, a length and optional raw bytes. Every value is
 * set once in a constructor and is only read afterwards.
 */
using System;
using System.Net.Sockets;

namespace AdvancedTCPCommunication
{
#region "EventArgs"
//Event Data of DataArrivalEvent
	public class DataArrivalEventArgs : EventArgs
	{
		private Socket m_DataSocket;
		private string m_Data;
		/// <summary>
		/// Length is stored exactly as the caller passes it and is not computed from Data or
		/// ByteData.
		/// </summary>
		private int m_Length;
		private byte[] m_ByteData;
		public Socket DataSocket
		{
			get { return m_DataSocket; }
		}
		public string Data
		{
			get { return m_Data; }
		}
		public int Length
		{
			get { return m_Length; }
		}
		public byte[] ByteData
		{
			get { return m_ByteData; }
		}
		/// <summary>
		/// Chains to the four-argument constructor with null bytes, so handlers of text-only
		/// arrivals must expect ByteData to be null.
		/// </summary>
		public DataArrivalEventArgs(Socket DataSocket, string Data, int Length)
			: this(DataSocket, Data, Length, null)
		{
		}
		public DataArrivalEventArgs(Socket DataSocket, string Data, int Length, byte[] ByteData)
		{
			m_DataSocket = DataSocket;
			m_Data = Data;
			m_Length = Length;
			m_ByteData = ByteData;
		}
	}
	//Event Data of ConnectEvent
	public class ConnectEventArgs : EventArgs
	{
		private Socket m_ClientSocket;

		public Socket ClientSocket
		{
			get { return m_ClientSocket; }
		}

		public ConnectEventArgs(Socket ClientSocket)
		{
			m_ClientSocket = ClientSocket;
		}
	}
	//Event Data of DisConnectEvent
	public class DisConnectEventArgs : EventArgs
	{
		private Socket m_ClientSocket;

		public Socket ClientSocket
		{
			get { return m_ClientSocket; }
		}

		public DisConnectEventArgs(Socket ClientSocket)
		{
			m_ClientSocket = ClientSocket;
		}
	}
#endregion
}
