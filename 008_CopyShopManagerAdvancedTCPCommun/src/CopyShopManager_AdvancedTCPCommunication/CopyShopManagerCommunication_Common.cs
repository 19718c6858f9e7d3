using System;
using System.Net.Sockets;

namespace CopyShopManager_AdvancedTCPCommunication
{
#region "EventArgs"
//Event Data of DataArrivalEvent
	public class DataArrivalEventArgs : EventArgs
	{
		private object m_Data;
		public object Data
		{
			get { return m_Data; }
		}
		public DataArrivalEventArgs(object Data)
		{
			m_Data = Data;
		}
	}
	//Event Data of ConnectEvent
	public class ConnectEventArgs : EventArgs
	{
		private string m_ServerIP;
		private int m_ServerPort;

		public string ServerIP
		{
			get { return m_ServerIP; }
		}
		public int ServerPort
		{
			get { return m_ServerPort; }
		}

		public ConnectEventArgs(string ServerIP, int Port)
		{
			m_ServerIP = ServerIP;
			m_ServerPort = Port;
		}
	}
	//Event Data of DisConnectEvent
	public class DisConnectEventArgs : EventArgs
	{
		private bool m_ConnectionLost;

		public bool ConnectionLost
		{
			get { return m_ConnectionLost; }
		}

		public DisConnectEventArgs(bool ConnectionLost)
		{
			m_ConnectionLost = ConnectionLost;
		}
	}
#endregion
}
