/*
 * Provides static helpers that find a local IP address through DNS and turn objects into
 * BinaryFormatter bytes and back, either as a raw array or as Base64 text. The serialize methods
 * write into a memory stream and copy its whole content out. The deserialize methods refill a
 * stream, rewind it and read with a DataTypesBinder assigned. Both serialize methods log any
 * exception and return null, while the deserialize methods catch nothing, so their errors reach
 * the caller.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Net;

namespace AdvancedTCPCommunication
{
    /// <summary>
    /// Generall functions which always used.
    /// </summary>
    public class CommonTCPFunctions
    {

        static public string GetIP()
        {

            // Resolves the machine's own host name, so the candidate addresses come in whatever
            // order the resolver returns them.
            IPHostEntry ipHostInfo = Dns.GetHostEntry(Dns.GetHostName());
            string localaddress = "";

            // Get the local IP addresses.  
            IPAddress[] ipAddresses = ipHostInfo.AddressList;

            // Only the first address is taken before the break. An empty list leaves the empty
            // string as the result.
            foreach (IPAddress address in ipAddresses)
            {
                localaddress = address.ToString();
                break;
            }

            return localaddress;
        }

        /// <summary>
        /// Return a binary serialized object.
        /// </summary>
        static public byte[] SerializeObjectToByteArray(object SerialisierndesObjekt)
        {

            try
            {
                if (SerialisierndesObjekt != null)
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();

                    // 2048 is only the starting capacity, and the stream grows for larger objects.
                    using (MemoryStream _memStream = new MemoryStream(2048))
                    {
                        binaryFormatter.Serialize(_memStream, SerialisierndesObjekt);

                        byte[] _Bytes = new Byte[_memStream.Length];
                        // Serialize leaves the position at the end, so it is rewound before the
                        // whole length is copied into the exactly sized array.
                        _memStream.Position = 0;
                        _memStream.Read(_Bytes, 0, (int)_memStream.Length);
                        _memStream.Close();

                        return _Bytes;
                    }
                }

                return null;
            }
            catch (System.Exception ex)
            {
                // The caller gets null both for a null argument and for a failure, and only this
                // log entry tells them apart.
                CommLogWriter.Instance.WriteLog(ex.Message, "SerializeObject", CommLogWriter.CommLogFileType.CommunicationDebugLog);

                return null;
            }
        }


        /// <summary>
        /// Return a serialized Object as a Base64 string.
        /// </summary>
        static public string SerializeObject(object SerialisierndesObjekt)
        {

            try
            {
                if (SerialisierndesObjekt != null)
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();

                    using (MemoryStream _memStream = new MemoryStream(2048))
                    {
                        binaryFormatter.Serialize(_memStream, SerialisierndesObjekt);

                        byte[] _Bytes = new Byte[_memStream.Length];
                        _memStream.Position = 0;
                        _memStream.Read(_Bytes, 0, (int)_memStream.Length);
                        _memStream.Close();

                        // Base64 turns the bytes into text, which DeSerializeObject decodes before
                        // reading.
                        return Convert.ToBase64String(_Bytes);
                    }
                }

                return null;
            }
            catch (System.Exception ex)
            {
                // Logs under the same label as the byte-array version, so the two are not
                // distinguishable in the log.
                CommLogWriter.Instance.WriteLog(ex.Message, "SerializeObject", CommLogWriter.CommLogFileType.CommunicationDebugLog);

                return null;
            } 
        }


        /// <summary>
        /// Deserialize Object from a serialized byte array
        /// </summary>
        static public object DeSerializeObjectFromByteArray(byte[] SerializedObjectByteArray)
        {
            if (SerializedObjectByteArray != null)
            {
                using (MemoryStream _memStream = new MemoryStream(2048))
                {
                    _memStream.Write(SerializedObjectByteArray, 0, SerializedObjectByteArray.Length);
                    // Rewinds after writing, because Deserialize reads from the current position.
                    _memStream.Position = 0;

                    BinaryFormatter bf = new BinaryFormatter();
                    // The binder is set before Deserialize so that it takes part in resolving the
                    // types read from the stream.
                    bf.Binder = new DataTypesBinder();
                    // Not wrapped in try/catch, so malformed or truncated data throws to the
                    // caller.
                    object obj = bf.Deserialize(_memStream);

                    _memStream.Close();

                    return obj;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Re-Create Object from a Serialized Binary
        /// </summary>
        static public object DeSerializeObject(string SerializedObjectString)
        {
            // Unlike the byte-array version, an empty input also returns null instead of reaching
            // the formatter.
            if (!string.IsNullOrEmpty(SerializedObjectString))
            {
                using (MemoryStream _memStream = new MemoryStream(2048))
                {
                    // Text that is not valid Base64 throws a FormatException here, which is not
                    // caught.
                    byte[] _Bytes = Convert.FromBase64String(SerializedObjectString);

                    _memStream.Write(_Bytes, 0, _Bytes.Length);
                    _memStream.Position = 0;

                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Binder = new DataTypesBinder();
                    object obj = bf.Deserialize(_memStream);

                    _memStream.Close();

                    return obj;
                }
            }
            else
            {
                return null;
            }
        }
    }
}
