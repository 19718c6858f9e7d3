/*
 * Static helpers that turn objects into BinaryFormatter bytes or Base64 text and back, plus a
 * lookup of a local IP address. The serialize methods return null for null input and, when an
 * exception is thrown, write its message to the communication debug log and return null. The
 * deserialize methods return null for null or empty input, but any exception from Base64 decoding
 * or deserialization reaches the caller. SerializeObject and DeSerializeObject form a pair: one
 * Base64-encodes the bytes that the other decodes.
 */
using System;
using System.Net.NetworkInformation;
using System.Net;
using System.IO;


namespace CopyShopManager_AdvancedTCPCommunication
{
  public class CommonTCPFunctions
  {
    /// <summary>
    /// Gets the first IP address of the local host
    /// </summary>
    /// <returns>The IP address as string, empty if none</returns>
    public static string GetIP()
    {
      // Resolves the machine's own host name. The address order is whatever DNS returns, so the
      // first entry can be an IPv6 address.
      IPHostEntry myIPHE = Dns.GetHostEntry(Dns.GetHostName());
      string myIPStr = "";

      foreach (IPAddress myIP in myIPHE.AddressList)
      {
        myIPStr = myIP.ToString();
        // Only the first address is taken. With an empty list the loop never runs and the empty
        // string is returned.
        break;
      }//End foreach

      return myIPStr;
    }//End GetIP

    public static byte[] SerializeObjectToByteArray(object SerialisierndesObjekt)
    {
      try
      {
        if (SerialisierndesObjekt != null)
        {
          System.Runtime.Serialization.Formatters.Binary.BinaryFormatter BinForm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
          MemoryStream stMemstream = new MemoryStream(2048);

          BinForm.Serialize(stMemstream, SerialisierndesObjekt);

          byte[] returnArr = new byte[stMemstream.Length];
          // Serialize leaves Position at the end of the stream, so without this rewind Read would
          // copy no bytes. The 2048 capacity is only a starting size, since the stream grows for
          // larger objects.
          stMemstream.Position = 0;
          stMemstream.Read(returnArr, 0, (int)stMemstream.Length);
          stMemstream.Close();

          return returnArr;
        }// ende wenn Objekt != null
        else
          return null;

      }// endTry
      catch (Exception ex)
      {
        CommLogWriter.Instance.WriteLog(ex.Message, "SerializeObject", CommLogWriter.CommLogFileType.CommunicationDebugLog);
        return null;
      }
    }//End SerializeObjectToByteArray

    public static string SerializeObject(object SerialisierndesObjekt)
    {
      try
      {
        if (SerialisierndesObjekt != null)
        {
          System.Runtime.Serialization.Formatters.Binary.BinaryFormatter BinForm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
          MemoryStream stMemstream = new MemoryStream(2048);

          BinForm.Serialize(stMemstream, SerialisierndesObjekt);

          byte[] returnArr = new byte[stMemstream.Length];
          stMemstream.Position = 0;
          stMemstream.Read(returnArr, 0, (int)stMemstream.Length);
          stMemstream.Close();

          // Base64 lets the binary form travel as plain text. DeSerializeObject reverses this
          // step.
          return Convert.ToBase64String(returnArr);
        }// ende wenn Objekt != null
        else
          return null;

      }// endTry
      catch (Exception ex)
      {
        CommLogWriter.Instance.WriteLog(ex.Message, "SerializeObject", CommLogWriter.CommLogFileType.CommunicationDebugLog);
        return null;
      }
    }//End SerializeObject


    public static object DeSerializeObjectFromByteArray(byte[] SerializedObjectByteArray)
    {
      if (SerializedObjectByteArray != null)
      {
        MemoryStream stMemstream = new MemoryStream(2048);

        stMemstream.Write(SerializedObjectByteArray, 0, SerializedObjectByteArray.Length);
        // Rewinding is needed because Write leaves Position at the end, where Deserialize would
        // find nothing to read.
        stMemstream.Position = 0;
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        // The binder is set before Deserialize, so every type named in the stream is resolved
        // through it.
        binFormatter.Binder = new AdvancedTCPCommunication.DataTypesBinder();

        Object objDeserialisedObject = binFormatter.Deserialize(stMemstream);
        stMemstream.Close();

        return objDeserialisedObject;
      }
      else
        return null;
    }//End DeSerializeObjectFromByteArray


    public static object DeSerializeObject(string SerializedObjectString)
    {
      if (!String.IsNullOrEmpty(SerializedObjectString))
      {
        MemoryStream stMemstream = new MemoryStream(2048);

        // Text that is not valid Base64 makes FromBase64String throw a FormatException, which is
        // not caught here.
        byte[] byteData = Convert.FromBase64String(SerializedObjectString);
        stMemstream.Write(byteData, 0, byteData.Length);
        stMemstream.Position = 0;
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        binFormatter.Binder = new AdvancedTCPCommunication.DataTypesBinder();

        Object objDeserialisedObject = binFormatter.Deserialize(stMemstream);
        stMemstream.Close();

        return objDeserialisedObject;
      }
      else
        return null;
    }//End DeSerializeObject


  }//End CommonTCPFunctions
}
