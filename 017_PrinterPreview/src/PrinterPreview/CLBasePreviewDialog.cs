/*
 * Base form for the print and fax preview dialogs, offering default virtual members that derived
 * dialogs can override, plus shared helpers. One helper reads a local printer list from a text
 * file in the common application data folder. Another turns a service printer list into a list
 * sorted by a name-and-server key. Two timer handlers keep the dialog in front: one pulls focus
 * back when no form of the application has it, unless a closing question is open, and the other
 * raises the window once. Message boxes requested from worker threads are marshalled onto the UI
 * thread.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace PrinterPreview
{
    public class CLBasePreviewDialog : Form
    {
        protected delegate void EnableOKButtonDelegate(bool Enable);
        protected delegate void NoArgumentsDelegate();
        protected delegate void SetFaxPriceDelegate(decimal price, decimal pricePerPage, bool isPricePerMinute);
        public enum PrintTypeEnum { Printer = 1, Fax = 2 }
        private delegate void ShowMessageBoxDelegate(string text, string caption, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon);
        /// <summary>
        /// Set of lower-cased printer names read from the local list file, where only the keys
        /// carry data and the values stay null. Null means no file was found.
        /// </summary>
        protected System.Collections.SortedList m_PrintersFromDatFile = null;
        /// <summary>
        /// Taken from the line marked with a leading '*', and kept in its original case, unlike the
        /// keys above.
        /// </summary>
        protected string m_StandardPrinterNameFromDatFile = null;
        protected System.Windows.Forms.Timer m_BringToFrontTimer = null;
        protected System.Windows.Forms.Timer timerSetFocus = null;
        /// <summary>
        /// While true, timerSetFocus_Tick does not pull focus back to this form.
        /// </summary>
        protected bool m_IsClosingQuestionShown = false;
        protected bool m_DoNotAskForClose = false;
        protected enum FaxPriceTypeEnum { Unknown = 0, PerMinute = 1, PerPage = 2}
        protected FaxPriceTypeEnum m_FaxPriceType = FaxPriceTypeEnum.Unknown;
        private System.ComponentModel.IContainer components = null;
        [DllImport("user32.dll")]
        private static extern int GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern int GetWindowText(int hWnd, System.Text.StringBuilder text, int count);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        public CLBasePreviewDialog()
        {
            InitializeComponent();
        }
        public virtual PrintTypeEnum GetSelectedPrintType()
        {
            // The base default is fax. The other virtual members below likewise return null or an
            // empty string, or do nothing, until overridden.
            return PrintTypeEnum.Fax;
        }
        public virtual void LoadPreviewData(){}
        public virtual void SetStateText(string msg){}
        public virtual string GetFaxNumber()
        {
            return null;
        }
        public virtual void EnableOkButton(Boolean enable)
        {
        }
        public virtual void SetFaxPrice(decimal price, decimal pricePerPage, bool isPricePerMinute)
        {
        }
        public virtual void LoadPageList()
        {
        }
        public virtual void FinishLoadPreviewData()
        {
        }
        public virtual byte[] GetPageData(int FromPage, int ToPage)
        {
            return null;
        }
        public virtual string GetXPSPathToPrint(int FromPage, int ToPage)
        {
            return null;
        }
        public virtual string GetPrintServerNameForSelectedPrinter()
        {
            return "";
        }
        public virtual void ClearDocumentUsings()
        {
        }
        public void SetDoNotAskForClose(bool Val)
        {
            m_DoNotAskForClose = Val;
        }
        public void ShowMessageBox(string text, string caption, System.Windows.Forms.MessageBoxButtons messageBoxButtons, System.Windows.Forms.MessageBoxIcon messageBoxIcon)
        {
            // Invoke runs the call on the thread that owns the form and waits for it, so a worker
            // thread blocks until the box is closed.
            if (this.InvokeRequired)
            {
                ShowMessageBoxDelegate DoInvoke = new ShowMessageBoxDelegate(ShowMessageBox);
                this.Invoke(DoInvoke, new object[] { text, caption, messageBoxButtons, messageBoxIcon });
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(text, caption, messageBoxButtons, messageBoxIcon);
            }
        }

        /// <summary>
        /// Loads all printers from the GalviTro Client Set-Up file.
        /// </summary>
        protected void LoadPrinterListFromDatFile()
        {
            m_PrintersFromDatFile = null;
            
            // The first vendor folder is tried, then a second one. When neither holds the file,
            // the list stays null and the method ends.
            string PrinterListFileDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\sample vendor\GalviTro 2008 Client\userprinters.dat";
            if (System.IO.File.Exists(PrinterListFileDir) == false)
            {
                PrinterListFileDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\sample vendor\GalviTro 2010 Client\userprinters.dat";
            }
            if (System.IO.File.Exists(PrinterListFileDir) == false)
            {
                return;
            }

            m_PrintersFromDatFile = new System.Collections.SortedList();
            string[] lines = System.IO.File.ReadAllLines(PrinterListFileDir);

            for (int i = 0; i < lines.Length; i++)
            {
                // Blank lines are skipped. A line "*Laser " becomes key "laser" and, because it
                // starts with '*', also sets the standard printer to "Laser". A repeated name just
                // overwrites the same key.
                if (lines[i] != null && lines[i].Trim() != "")
                {
                    // Add PrinterName
                    m_PrintersFromDatFile[lines[i].Trim().TrimStart(new char[] { '*' }).ToLower()] = null;

                    // Is this the standard printer?
                    if (lines[i].StartsWith("*"))
                    {
                        m_StandardPrinterNameFromDatFile = lines[i].Trim().TrimStart(new char[] { '*' });
                    }
                }
            }
        }

        /// <summary>
        /// Converts the local ListArray of PrinterCalculationStrucs found in PrinterPreviewData to a SortedList.
        /// EN: This should help to sort the Printers.
        /// </summary>
        /// <param name="sourcePrinterList"></param>
        /// <returns></returns>
        protected System.Collections.Generic.SortedList<string, ICService.DataTransferClasses.PrinterCalculationStruct> ConvertPrinterPreviewDataPrinterListToSortedList(System.Collections.ArrayList sourcePrinterList)
        {
            System.Collections.Generic.SortedList<string, ICService.DataTransferClasses.PrinterCalculationStruct> returnList = new System.Collections.Generic.SortedList<string,ICService.DataTransferClasses.PrinterCalculationStruct>();

            // A null source gives an empty list rather than null, so callers can enumerate the
            // result directly.
            if (sourcePrinterList == null)
            {
                return returnList;
            }

            foreach (ICService.DataTransferClasses.PrinterCalculationStruct curPrinter in sourcePrinterList)
            {
                try
                {
                    if (curPrinter == null)
                    {
                        continue;
                    }

                    // Printer "Laser" on server "srv1" gives "Laser - srv1", while an empty server
                    // leaves just "Laser", the same text PrinterCBOItem.ToString produces.
                    string key = curPrinter.PrinterName ;
                    if (!string.IsNullOrEmpty(curPrinter.PrintServerName))
                    {
                        key = key + " - " + curPrinter.PrintServerName;
                    }

                    // Add throws on a repeated key. The catch logs it and keeps the first entry,
                    // and the loop goes on with the rest.
                    returnList.Add(key, curPrinter);
                }
                catch (Exception ex)
                {
                    Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "ConvertPrinterPreviewDataPrinterListToSortedList", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
                }
            }

            return returnList;
        }
        public string GetActiveWindowTitle()
        {
            // Titles are cut to 255 characters plus the terminator. Null comes back when the
            // foreground window has no title or the call fails.
            const int nChars = 256;
            System.Text.StringBuilder Buff = new System.Text.StringBuilder(nChars);

            if (GetWindowText(GetForegroundWindow(), Buff, nChars) > 0)
            {
                return Buff.ToString();
            }
            return null;
        }
        /// <summary>
        /// Focus held by any other open form of the application, such as a child dialog, also
        /// counts.
        /// </summary>
        public bool DoesApplicationHaveFocus()
        {
            if (this.ContainsFocus)
            {
                return true;
            }
            foreach (Form theForm in Application.OpenForms)
            {
                if (theForm != null && theForm.ContainsFocus)
                {
                    return true;
                }
            }
            return false;
        }
        public void timerSetFocus_Tick(object sender, EventArgs e)
        {
            try
            {
                // All three conditions must hold before focus is taken back. TopMost then keeps
                // the form above other windows, and any error is swallowed so later ticks still
                // run.
                if (!DoesApplicationHaveFocus() && !m_IsClosingQuestionShown && GetActiveWindowTitle() != this.Text)
                {
                    this.Focus();
                    this.TopMost = true;
                    this.TopLevel = true;
                    SetForegroundWindow(this.Handle);
                }
            }
            catch { }
        }
        public void BringToFrontTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes this a single raise for each start of the timer.
            m_BringToFrontTimer.Stop();
            this.SetTopLevel(true);
            Application.DoEvents();
        }
        protected virtual void ml_UpdateControls()
        {
        }
        internal virtual void EnableTwoButtonMode()
        {
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CLBasePreviewDialog));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CLBasePreviewDialog";
            this.ResumeLayout(false);
        }
        /// <summary>
        /// The display text has the same "name - server" form as the keys built by
        /// ConvertPrinterPreviewDataPrinterListToSortedList.
        /// </summary>
        protected class PrinterCBOItem
        {
            public string PrinterName;
            public string PrintServerName;
            public PrinterCBOItem(string printerName, string printServerName)
            {
                this.PrinterName = printerName;
                this.PrintServerName = printServerName;
            }
            public override string ToString()
            {
                if (!string.IsNullOrEmpty(PrintServerName))
                {
                    return PrinterName + " - " + PrintServerName;
                }
                return PrinterName;
            }
        }
    }
}
