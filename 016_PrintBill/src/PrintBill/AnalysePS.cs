/*
 * Turns a spooled PostScript job into an AnalyseDocumentResult. AnalysePSFile runs the page
 * analysis in PSAnalyser and yields null on failure. AnalyseDevmode decodes the Base64 DEVMODE
 * saved in the info file and takes the printer name from it. It then converts the DEVMODE to a
 * print ticket for that queue and applies duplex, page size, copy count and grayscale to the
 * result. AnalysePortfile copies the real port name. Both ref methods modify a result that must
 * already exist.
 */
using System;
using System.IO;
using System.Printing;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Printing.Interop;
using System.Windows.Media;
using System.IO.Packaging;
using System.Runtime.CompilerServices;


namespace PrintBill
{
    public class AnalysePS
    {
        /// <summary>
        /// Runs the given action on the first Dispose only; later calls do nothing.
        /// </summary>
        public class Disposer : IDisposable
        {
            private bool _disposed;
            private Action _onDisposal;


            public Disposer(Action onDisposal)
            {
                _onDisposal = onDisposal;
            }


            public void Dispose()
            {
                if (!_disposed)
                {
                    _disposed = true;
                    _onDisposal();
                }

            
            }
        }

        /// <summary>
        /// Any exception from construction or analysis is written to the debug log and turned into
        /// null, so callers must check for null.
        /// </summary>
        public async static Task<AnalyseDocumentResult> AnalysePSFile(string psFileName, string infoFileName, string portFileName, PSPreviewWindow mainWindow)
        {
            try
            {
                PSAnalyser analyser = new PSAnalyser(psFileName);
                return await analyser.AnalysePS(new XPSTools.Parameters { RequiredSize = new System.Drawing.Size(200, 200) }, mainWindow) ;
            }
            catch(Exception ex)
            {
                Logwriter.getInstance().WriteLog(string.Format("Analysing PS file {0} failed: {1}", psFileName, ex), "AnalysePSFile",
                    Logwriter.LogFileType.DebugLog);
                return null;
            }
        }

        /// <summary>
        /// RealPort becomes the trimmed first line of the port file. A missing or empty file leaves
        /// RealPort unchanged.
        /// </summary>
        public static void AnalysePortfile (string portFileName, ref AnalyseDocumentResult result)
        {
            if (File.Exists(portFileName))
            {
                string[] lines = File.ReadAllLines(portFileName);
                if (lines.Length > 0)
                {
                    result.RealPort = lines[0].Trim();
                }
            }
        }

        public static void AnalyseDevmode(string infoFileName, ref AnalyseDocumentResult result)
        {
            if (!File.Exists(infoFileName))
            {
                return;
            }
            string allText = "";
            try
            {
                allText = File.ReadAllText(infoFileName);
            }
            catch(Exception ex)
            {

            }
            // A read failure leaves allText empty, which decodes to zero bytes and returns at the
            // length check. Text that is not valid Base64 throws out of this method.
            byte[] devModeBlock = Convert.FromBase64String(allText);
            if (devModeBlock.Length < 64)
            {
                return;
            }
            // The first 64 bytes are the DEVMODE device name, 32 UTF-16 characters. Outer nulls
            // are trimmed, and the step below cuts everything from the first remaining null, so
            // "P1\0\0xy" keeps "P1".
            string printName = Encoding.Unicode.GetString(devModeBlock, 0, 64).Trim(new char[] { '\0' });

            // Next, find the terminating null and strip it and junk after it, if any.
            int iTerminator = printName.IndexOf('\0');

            if (iTerminator > 0)
                printName = printName.Substring(0, iTerminator);
            if (result != null)
            {
                result.PrinterName = printName;
            }


            using (System.Printing.LocalPrintServer currPrintServer = new System.Printing.LocalPrintServer())
            using (System.Printing.PrintQueueCollection myPrintQueues = currPrintServer.GetPrintQueues())
            {
            foreach (System.Printing.PrintQueue pq in myPrintQueues)
            {
                // The name comparison is exact and case-sensitive. If no queue matches, only
                // PrinterName is set.
                if (pq.Name == printName)
                {
                    System.Printing.PrintTicket pTicket;
                    using (System.Printing.Interop.PrintTicketConverter ptConverter =
                new System.Printing.Interop.PrintTicketConverter(pq.Name, pq.ClientPrintSchemaVersion))
                    {
                        pTicket = ptConverter.ConvertDevModeToPrintTicket(devModeBlock);
                    }

                    result.Duplex = (pTicket.Duplexing == Duplexing.TwoSidedLongEdge || pTicket.Duplexing == Duplexing.TwoSidedShortEdge);

                    if (pTicket.PageMediaSize.PageMediaSizeName != null)
                    {
                        result.PageSizeName = pTicket.PageMediaSize.PageMediaSizeName.Value;
                    }
                    // Caches the printer's default ticket as a Base64 user-default DEVMODE, but
                    // only when nothing is stored for this printer yet.
                    // GetStandardPrinterProperties returns null when no local queue matches.
                    if (String.IsNullOrEmpty(ObjMngPrinterFeatures.Instance.GetBaseDevmode(printName)))
                    {
                        ObjMngPrinterFeatures.Instance.SetBaseDevmode(printName, GetStandardPrinterProperties(printName));
                    }
                    // The page counts are per copy, so both are multiplied by the ticket's copy
                    // count: 3 monochrome and 2 colour pages with 2 copies become 6 and 4.
                    if (pTicket.CopyCount != null)
                    {
                        result.MonocromCount = result.MonocromCount * (int)pTicket.CopyCount;
                    }
                    if (pTicket.CopyCount != null)
                    {
                        result.ColorCount = result.ColorCount * (int)pTicket.CopyCount;
                    }
                    Logwriter.getInstance().WriteLog(string.Format("XPS Colour result: {0} pages color, {1} pages black/white", result.ColorCount, result.MonocromCount), "AnalyseDevmode",
                        Logwriter.LogFileType.DebugLog);

                    if (pTicket.OutputColor != null)
                    {
                        if (pTicket.OutputColor == System.Printing.OutputColor.Grayscale || pTicket.OutputColor == System.Printing.OutputColor.Monochrome)
                        {
                            Logwriter.getInstance().WriteLog(@"Print Ticket has set outputcolor to grayscale.", "AnalyseDevmode",
                                   Logwriter.LogFileType.DebugLog);
                            // Applied after the copy scaling, this moves every colour page to
                            // monochrome: 6 and 4 become 10 and 0.
                            result.MonocromCount = result.MonocromCount + result.ColorCount;
                            result.ColorCount = 0;
                        }
                    }

                    return;
                }
            }
            }
        }

        


        private static string GetStandardPrinterProperties(string printerName)
        {

            PrintQueue queue = GetPrintQueue(printerName);
            if (queue == null)
            {
                return null;
            }
            using (queue)
            using (PrintTicketConverter ptc = new PrintTicketConverter(printerName, queue.ClientPrintSchemaVersion))
            {
                PrintTicket ticket = queue.DefaultPrintTicket;

                return Convert.ToBase64String(ptc.ConvertPrintTicketToDevMode(ticket, BaseDevModeType.UserDefault));
            }
        }

        /// <summary>
        /// Searches only local queues, ignoring case. The match is returned undisposed, so the
        /// caller owns it, and each non-matching queue is disposed as the loop passes it.
        /// </summary>
        private static PrintQueue GetPrintQueue(string printerName)
        {
            // Define requested printer attributes to use in filter.
            EnumeratedPrintQueueTypes[] enumerationFlags = { EnumeratedPrintQueueTypes.Local };

            // Create a local print server object.
            using (LocalPrintServer printServer = new LocalPrintServer())
            {
                // Enumerate local printers using filter.
                foreach (PrintQueue pq in printServer.GetPrintQueues(enumerationFlags))
                {
                    if (pq.Name.ToUpper() == printerName.ToUpper())
                    {
                        return pq;
                    }
                    pq.Dispose();
                }
            }

            return null;


        }
    }
}
