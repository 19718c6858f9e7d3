/*
 * Declares an OK-button delegate and static transfer state: an EMF path list, a port number and an
 * error flag.
 */
using Logwriter;
using System.Net.Sockets;
using System.Collections;
using System.Windows.Forms;

namespace PrinterPreview
{
    public class CLFileTransfer
    {
        public delegate void EnableOkButtonDelegate(bool enable);
        public static ArrayList EmfPathList = null;
        private static int TransferPort = 0;
        private static bool sendError = false;
    }
}
