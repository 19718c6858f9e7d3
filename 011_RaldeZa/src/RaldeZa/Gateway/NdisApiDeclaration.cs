namespace RaldeZa.Gateway
{
  using System;
  using System.ServiceProcess;
  using System.Collections;
  using System.Collections.Generic;

  internal class ByteComparer : IComparer<byte[]>
  {
    #region IComparer<byte[]> Members

    public int Compare (byte[] x, byte[] y)
    {
      if (x == null || y == null)
        return -1;

      int minLength = Math.Min (x.Length, y.Length);
      for (int i = 0; i < minLength; i++)
      {
        int result = x [i].CompareTo (y [i]);
        if (result != 0)
          return result;
      }

      return x.Length.CompareTo (y.Length);
    }

    #endregion
  }

  /// <summary>
  /// This class lists declarations of data types and exported functions that are required to
  /// call WinPkFilter driver API functions
  /// </summary>
  public class NdisApiDeclaration
  {
    


      public struct icmphdr
      {

          public byte type;       // message type
          public byte code;       // error code
          public ushort checksum;   // reduced size ICMP checksum

          public ushort id;
          public ushort seq;

      };

    /*#################### MSS definition **************/

      public struct mss_tcp_options
      {

          public const int MSS_TYPE = 2;
          public const int SACK_TYPE = 4;

          /* MSS option type  */
          public byte mss_type;

          /* Option Length   - should be equal to 4 bytes  */
          public byte option_length;

          /* The value of the MSS
           *  Converted by Network to Host call
           */
          public ushort mss_value;


      };


  }

}
