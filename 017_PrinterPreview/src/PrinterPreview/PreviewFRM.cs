/*
 * Runs the print preview dialog. It lists the document's pages and draws the chosen one with zoom
 * and drag-to-pan. The user picks a printer or a fax number, a page range, copies and colour, and
 * sees the resulting price; OK hands these choices to CLPrinterPreview for a credit check. Pages
 * come from one of two sources, chosen by CLPrinterPreview.ProtocolVersion: for V2010 the
 * in-memory CLPrinterPreview.PreviewImages, otherwise the EMF and JPG files in
 * PrinterPreviewData.EMFfolderUrl, collected into m_PageList. The expected order is constructor,
 * Load (tariff checks), LoadPreviewData (printers, pages, first selection), then
 * FinishLoadPreviewData, which for V2010 can arrive later from another thread and is marshalled
 * with Invoke. CalculatePageSelection writes the page count into txtPages and SetPagePrice reads
 * it back; two guard flags stop the events these writes raise from re-entering the same methods.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Collections;
using System.Threading;
using AdvancedTCPCommunication;
using ICService.DataTransferClasses;
using System.Management;
using Logwriter;
using BaseFunctions.ConvertFunctions;

namespace PrinterPreview
{
    public partial class PreviewFRM : CLBasePreviewDialog
    {
        /// <summary>
        /// Zoom factor of the preview, where 1.0 means 100%. SetScaling derives it from the zoom
        /// combo text, so "150%" gives 1.5. Panning is only possible while it is above 1.
        /// </summary>
        private float m_ScaleEmf = 1.0f;
		/// <summary>
		/// Mouse position at mouse-down during a pan. It is only recorded when zoomed above 100%,
		/// and ImageResize resets it to 0,0 after applying the pan.
		/// </summary>
		private Point m_MoveStart = new Point(0, 0);
        /// <summary>
        /// Mouse position at mouse-up. Together with m_MoveStart it gives the drag distance that
        /// ImageResize adds to the previous offset.
        /// </summary>
        private Point m_MoveEnd = new Point(0, 0);
        /// <summary>
        /// Offset at which the zoomed image was last drawn during a pan. After clamping in
        /// ImageResize both coordinates are zero or negative.
        /// </summary>
        private Point m_OldMovePos = new Point(0, 0);
		public static bool m_Wait = true;
		/// <summary>
		/// Static, so one value is shared by every instance of the form. LoadPreviewData does its
		/// work only while this is false, and cboPrinter_SelectedIndexChanged recalculates the
		/// price only once it is true.
		/// </summary>
		public static bool m_IsLoaded = false;
		/// <summary>
		/// Zero-based index of the page shown in the preview. It is taken from the tree node's
		/// Index, so the first child node under the root is page 0.
		/// </summary>
		private int m_SelectedPage;
		/// <summary>
		/// Printers with their price data. SetPagePrice looks entries up with cboPrinter.Text, so
		/// the keys must equal the text the combo shows for each PrinterCBOItem; a missing key
		/// throws and is only logged.
		/// </summary>
		private SortedList<string, PrinterCalculationStruct> m_PrinterList = new SortedList<string, PrinterCalculationStruct>();
		/// <summary>
		/// Set by MouseMove while the left button drags a zoomed image. ImageResize applies the pan
		/// once and clears the flag again.
		/// </summary>
		private bool m_IsMove = false;
        /// <summary>
        /// Print server of the currently selected printer. It is refreshed on each combo selection
        /// change and returned by GetPrintServerNameForSelectedPrinter.
        /// </summary>
        private string m_SelectedPrintersPrintServerName = null;
        /// <summary>
        /// Full paths of the page files for the non-V2010 source, in display order. Index i is page
        /// i+1, matching the tree and the page range boxes.
        /// </summary>
        ArrayList m_PageList = new ArrayList();
        /// <summary>
        /// File sizes in bytes, parallel to m_PageList: the same index refers to the same page.
        /// btnOK_Click joins the selected entries with '|' into EmfFileInfo.
        /// </summary>
        List<long> m_PageFileInfoList = new List<long>();
        /// <summary>
        /// Lock object that serializes writers of the status label in SetStateText.
        /// </summary>
        object lockState = new object();
        /// <summary>
        /// Re-entrancy guard. CalculatePageSelection writes the range boxes, whose TextChanged
        /// handlers call it again; while the flag is set those nested calls return at once.
        /// </summary>
        bool m_NoCalculatePageSelection = false;
        /// <summary>
        /// Set while SetPagePrice changes the colour and black/white radio buttons. It makes
        /// rdPrintBlackWhite_CheckedChanged skip its own SetPagePrice call, so price calculation
        /// does not recurse.
        /// </summary>
        bool m_NoCheckPriceChangeEvent = false;

        /// <summary>
        /// Fax is reported whenever the printer radio button is not checked; the two radio buttons
        /// share one group box.
        /// </summary>
        public override PrintTypeEnum GetSelectedPrintType()
        {
            if (rbPrinter.Checked)
                return PrintTypeEnum.Printer;
            return PrintTypeEnum.Fax;
        }

        public override string GetFaxNumber()
        {
            // Returns the raw text. The designer restricts this box to the digits 0 to 9, but it
            // may still be empty.
            return txtFaxNumber.Text;
        }

		/// <summary>
        /// Initializes a new instance of the <see cref="PreviewFRM" /> class.
        /// </summary>
		/// <param name="TotalPages">The number of pages.</param>
        public PreviewFRM(int TotalPages)
        {
            // Controls must exist before any text or state below is set.
            InitializeComponent();
			// Clamps the page count shown in txtPages to 1..999. For example 0 becomes 1 and 1500
			// becomes 999. LoadPageList later overwrites this value with the real count.
			if (TotalPages == 0)
                TotalPages = 1;
            if (TotalPages > 999)
                TotalPages = 999;
			txtPages.Text = TotalPages.ToString();
            // Must run before any code sets cboScale.SelectedIndex to 4, because that index only
            // exists once the list is filled.
            SetScalesCBO(); 
			btnBigger.Text = "+";
			btnSmaler.Text = "-";
			// A failing icon load is ignored and the form keeps its default icon.
			try
			{
                this.Icon = ICResources.GetIcon("print_preview.ico", new Size(32, 32));
			}
			catch
			{
            }
            // Raises rdPrintBlackWhite_CheckedChanged. SetPagePrice returns at once here because
            // the printer combo is still empty, so no price is computed yet.
            rdPrintBlackWhite.Checked = true;
            // Keeps the dialog above other windows. The Shown handler starts a second timer for
            // the same purpose.
            this.TopMost = true;
            this.TopLevel = true;
            // Starts a 500 ms timer that calls timerSetFocus_Tick for as long as it runs.
            timerSetFocus = new System.Windows.Forms.Timer();
            timerSetFocus.Tick += new EventHandler(timerSetFocus_Tick);
            timerSetFocus.Interval = 500;
            timerSetFocus.Start();
        }

        /// <summary>
        /// The order matters: index 4 is "100%", which FinishLoadPreviewData, SetScaling,
        /// cboScale_KeyPress and the zoom buttons use as their reset value.
        /// </summary>
        private void SetScalesCBO()
        {
            cboScale.Items.Add("10%");
            cboScale.Items.Add("25%");
            cboScale.Items.Add("50%");
            cboScale.Items.Add("75%");
            cboScale.Items.Add("100%");
            cboScale.Items.Add("150%");
            cboScale.Items.Add("200%");
            cboScale.Items.Add("250%");
            cboScale.Items.Add("300%");
            cboScale.Items.Add("400%");
        }

        private void PreviewFRM_Load(object sender, EventArgs e)
        {
            // Registers this instance as the current preview form. PreviewFRM_Closed sets it back
            // to null, and btnOK_EnabledChanged reads it.
            CLPrinterPreview.myPreviewFrm = this;
            // When neither printing nor faxing is allowed, the user is told and the form closes.
            // SetDoNotAskForClose(true) makes FormClosing skip its "really cancel?" question.
            if (!CLPrinterPreview.IsFaxAllowed && !CLPrinterPreview.IsPrintingAllowed)
            {
                MessageBox.Show(MultiLang.ml.ml_string(71, "Drucken und Faxen wurde im aktuellen Tarif deaktiviert.") + " " +
                    MultiLang.ml.ml_string(72, "Bitte wenden Sie sich an das Personal."),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                SetDoNotAskForClose(true);
                this.Close();
                return;
            }
            // Fax not allowed: the fax radio, number box and price button are disabled so the fax
            // path cannot be chosen.
            if (!CLPrinterPreview.IsFaxAllowed)
            {
                rbFax.Enabled = false;
                txtFaxNumber.Enabled = false;
                btnRequestFaxPrice.Enabled = false;
            }
            // Printing not allowed: the printer controls are disabled, and the fax radio is
            // checked if faxing is allowed. Checking it raises rbFax_CheckedChanged, which clears
            // the price boxes.
            if (!CLPrinterPreview.IsPrintingAllowed)
            {
                rbPrinter.Enabled = false;
                panelPrintType.Enabled = false;
                cboPrinter.Enabled = false;
                if (CLPrinterPreview.IsFaxAllowed)
                    rbFax.Checked = true;
            }
        }
        /// <summary>
        /// Runs its body only once while m_IsLoaded is false. It loads printers first and pages
        /// second, so CalculatePageSelection, triggered below, can already price the selection.
        /// </summary>
        public override void LoadPreviewData()
        {
            try
            {
                if (!m_IsLoaded)
                {
                    LoadPrinterList();
                    LoadPageList();

                    // Falls back to the first entry of the sorted combo when LoadPrinterList found
                    // no default. During loading, the resulting SelectedIndexChanged only records
                    // the print server, because m_IsLoaded is still false.
                    if (cboPrinter.Items.Count > 0 && cboPrinter.SelectedIndex == -1)
                        cboPrinter.SelectedIndex = 0;

                    // Raises rdPrintAllPages_CheckedChanged, which disables the range boxes and
                    // runs CalculatePageSelection; that sets txtPages to pages × copies and
                    // computes the price.
                    rdPrintAllPages.Checked = true;
                    // Set the preview image as soon as we have all the other things ready or
                    // prepared.
                    if (CLPrinterPreview.ProtocolVersion == CLPrinterPreview.ProtocolVersionEnum.V2010)
                    {
                        // V2010 data may still be in transit. OK stays disabled with a waiting
                        // status until FinishLoadPreviewData is called.
                        if (!CLPrinterPreview.PreviewDataReceived)
                        {
                            btnOK.Enabled = false;
                            lblStatus.Text = MultiLang.ml.ml_string(90, "Warte auf Daten...");
                        }
                    }
                    else
                    {
                        FinishLoadPreviewData();
                    }

                    // m_IsLoaded is set last, so an exception earlier in the block leaves it false
                    // and a later call runs the loading again.
                    this.Enabled = true;
                    m_IsLoaded = true;
                }
            }
            catch (Exception Exp)
            {
                // Failures are only logged. The form stays open with whatever was loaded so far.
                Logwriter.CLLogwriter.getInstance().WriteLog(Exp.Message, "LoadPreviewData", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
            }
        }

        public override void FinishLoadPreviewData()
        {
            // May be called from a non-UI thread. Invoke runs the method again on the UI thread
            // and waits for it to finish.
            if (this.InvokeRequired)
            {
                NoArgumentsDelegate del = new NoArgumentsDelegate(FinishLoadPreviewData);
                this.Invoke(del);
            }
            else
            {
                if (CLPrinterPreview.ProtocolVersion == CLPrinterPreview.ProtocolVersionEnum.V2010)
                {
                    // Without images there is nothing to pan, so the hand cursor is not shown and
                    // OK stays disabled.
                    if (CLPrinterPreview.PreviewImages == null || CLPrinterPreview.PreviewImages.Length == 0)
                    {
                        EMFPreview.Cursor = Cursors.Default;
                        btnOK.Enabled = false;
                    }
                    else
                    {
                        EMFPreview.Cursor = Cursors.Hand;
                        btnOK.Enabled = true;
                    }
                    // Selecting "100%" raises cboScale_SelectedIndexChanged → SetScaling →
                    // LoadEMPimg, which draws the selected page for the first time.
                    cboScale.SelectedIndex = 4;
                    // Printing needs all of the following: print server IPs, at least one printer
                    // or fax permission, and at least one page image. If any is missing, OK is
                    // disabled, the status says data is missing, and the counts are logged.
                    if (!CLPrinterPreview.PrinterPreviewData.PrintServerIPsAvailable() || ((m_PrinterList == null || m_PrinterList.Count == 0) && !CLPrinterPreview.IsFaxAllowed) || CLPrinterPreview.PreviewImages == null || CLPrinterPreview.PreviewImages.Length == 0)
                    {
                        btnOK.Enabled = false;
                        lblStatus.Text = MultiLang.ml.ml_string(53, "Fehlende Daten - Kein Ausdruck möglich");
                        int printerListCount = 0;
                        if (m_PrinterList != null)
                            printerListCount = m_PrinterList.Count;
                        int previewImageCount = 0;
                        if (CLPrinterPreview.PreviewImages != null)
                            previewImageCount = CLPrinterPreview.PreviewImages.Length;
                        CLLogwriter.getInstance().WriteLog("Fehlende Daten (IP=" + CLPrinterPreview.PrinterPreviewData.GetPrintServerIPStringForLog() + "; PrinterListCount=" + printerListCount.ToString() + "; PageListCount=" + previewImageCount.ToString(), "PreviewFRM.FinishLoadPreviewData", CLLogwriter.LogFileType.PrintPreviewLog);
                    }
                    else
                    {
                        lblStatus.Text = MultiLang.ml.ml_string(54, "Bereit zum Ausdrucken");
                    }
                }
                else
                {
                    // Non-V2010 branch. Here OK is only disabled when there are no pages; it is
                    // not enabled here.
                    if (m_PageList == null || m_PageList.Count == 0)
                    {
                        EMFPreview.Cursor = Cursors.Default;
                        btnOK.Enabled = false;
                    }
                    else
                    {
                        EMFPreview.Cursor = Cursors.Hand;
                    }
                    cboScale.SelectedIndex = 4;
                    // Same completeness check as above, with the file-based page list in place of
                    // the preview images.
                    if (!CLPrinterPreview.PrinterPreviewData.PrintServerIPsAvailable() || ((m_PrinterList == null || m_PrinterList.Count == 0) && !CLPrinterPreview.IsFaxAllowed) || m_PageList == null || m_PageList.Count == 0)
                    {
                        btnOK.Enabled = false;
                        lblStatus.Text = MultiLang.ml.ml_string(53, "Fehlende Daten - Kein Ausdruck möglich");
                        int printerListCount = 0;
                        if (m_PrinterList != null)
                            printerListCount = m_PrinterList.Count;
                        int pageListCount = 0;
                        if (m_PageList != null)
                            pageListCount = m_PageList.Count;
                        CLLogwriter.getInstance().WriteLog("Fehlende Daten (IP=" + CLPrinterPreview.PrinterPreviewData.GetPrintServerIPStringForLog() + "; PrinterListCount=" + printerListCount.ToString() + "; PageListCount=" + pageListCount.ToString(), "PreviewFRM.FinishLoadPreviewData", CLLogwriter.LogFileType.PrintPreviewLog);
                    }
                    else
                    {
                        lblStatus.Text = MultiLang.ml.ml_string(54, "Bereit zum Ausdrucken");
                    }
                }
            }
        }

        public override void EnableOkButton(bool enable)
        {
            // Marshals to the UI thread with a synchronous Invoke. Every change of btnOK.Enabled
            // also raises btnOK_EnabledChanged.
            if (this.InvokeRequired)
            {
                EnableOKButtonDelegate del = new EnableOKButtonDelegate(EnableOkButton);
                this.Invoke(del, new object[] { enable });
                return;
            }
            this.btnOK.Enabled = enable;
        }

        public override void SetStateText(string msg)
        {
            // Serializes concurrent callers so status texts are written one at a time.
            lock (lockState)
            {
                lblStatus.Text = msg;
            }
        }

		/// <summary>
		/// The from/to boxes and their label are usable only in "selected pages" mode; in "all
		/// pages" mode the range is ignored.
		/// </summary>
		private void SetPageSettingGroupBox()
		{
			if (rdPrintAllPages.Checked == true)
			{
				txtPrintPageFrom.Enabled = false;
				txtPrintPageTo.Enabled = false;
				lbPageTo.Enabled = false;
			}
			else
			{
				txtPrintPageFrom.Enabled = true;
				txtPrintPageTo.Enabled = true;
				lbPageTo.Enabled = true;
			}
		}
		
		/// <summary>
		/// Loads the page from a file and lets the overload dispose it after drawing, so the file
		/// is released.
		/// </summary>
		private void ShowEMF(string page)
		{
			Image emfImg = Image.FromFile(page);
            ShowEMF(emfImg, true);
		}

        /// <summary>
        /// Fits the page into the picture box, minus a 20 px margin, while keeping its aspect
        /// ratio. For example, a 2100×2970 page (ratio 0.707) in an 820×620 box gives an area of
        /// 800×600. Because 800/600 = 1.33 &gt; 0.707, the height limits: the width becomes 600 ×
        /// 0.707 ≈ 424, so the page is drawn at 424×600.
        /// </summary>
        private void ShowEMF(Image emfImg, bool disposeImage)
        {
            // Nothing to draw; the picture box keeps its current image.
            if (emfImg == null)
                return;
            int height = 0;
            int width = 0;

            // Resize image
            float ratio = (float)emfImg.Width / (float)emfImg.Height;
            // A picture box 20 px wide or less gives a non-positive size. The Bitmap constructor
            // in ImageResize then throws, the error is logged there, and the preview becomes
            // empty.
            float newWidth = (float)(EMFPreview.Size.Width - 20);
            float newHeight = (float)(EMFPreview.Size.Height - 20);
            if ((newWidth / newHeight) > ratio)
            {
                newWidth = (float)(newHeight * ratio);
            }
            else
            {
                newHeight = (float)(newWidth / ratio);
            }
            width = (int)newWidth;
            height = (int)newHeight;

            // The old image is disposed only after the new one is assigned, so the control never
            // holds a disposed image.
            Image oldImage = EMFPreview.Image;
            EMFPreview.Image = ImageResize(emfImg, new System.Drawing.Size(width, height));
            if (oldImage != null)
                oldImage.Dispose();

            // V2010 callers pass false, because their images stay in
            // CLPrinterPreview.PreviewImages and are drawn again later.
            if (disposeImage)
            {
                emfImg.Dispose();
            }
        }

        /// <summary>
        /// Renders the page into a bitmap of the fitted size. At zoom m_ScaleEmf only part of the
        /// enlarged page fits, so it shows the top-left region, or the panned region while m_IsMove
        /// is set. Returns null on any failure.
        /// </summary>
        private Image ImageResize(Image emfImg, System.Drawing.Size new_size)
        {
            try
            {
                Bitmap newBitmap = new Bitmap(emfImg, new_size);
                Graphics g = Graphics.FromImage(newBitmap);
                // Clears the bitmap to white so transparent page areas appear white. IsEMFEmpty
                // relies on this when it tests for white pixels.
                g.FillRectangle(Brushes.White, 0, 0, new_size.Width, new_size.Height);
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                // Size of the zoomed page. For example, 424×600 at 200% gives 848×1200, drawn into
                // the 424×600 bitmap.
                int newWidth = (int)(newBitmap.Width * m_ScaleEmf);
                int newHeight = (int)(newBitmap.Height * m_ScaleEmf);
                if (m_IsMove == true)
                {
                    // New offset = old offset + drag distance. For example, with an old x of -100
                    // and a drag from 300 to 250, x = -(300 - 250 - (-100)) = -150, so a drag left
                    // of 50 px moves the page left by 50 px.
                    int x = -(m_MoveStart.X - m_MoveEnd.X - m_OldMovePos.X);
                    int y = -(m_MoveStart.Y - m_MoveEnd.Y - m_OldMovePos.Y);
                    // Clamps the offset so no empty space appears beside the page. With 848 px
                    // drawn into 424 px, x stays in the range -424..0.
                    if (x > 0)
                        x = 0;
                    if (y > 0)
                        y = 0;
                    if (x < -(newWidth - newBitmap.Width))
                        x = -(newWidth - newBitmap.Width);
                    if (y < -(newHeight - newBitmap.Height))
                        y = -(newHeight - newBitmap.Height);
                    g.DrawImage(emfImg, new Rectangle(x, y, newWidth, newHeight));
                    // The pan is applied only once per drag. The offset is kept and the start and
                    // end points are cleared for the next drag.
                    m_IsMove = false;
                    m_OldMovePos.X = x;
                    m_OldMovePos.Y = y;
                    m_MoveStart.X = 0;
                    m_MoveStart.Y = 0;
                    m_MoveEnd.X = 0;
                    m_MoveEnd.Y = 0;
                }
                else
                {
                    // Without a pan in progress, the zoomed page is drawn from its top-left
                    // corner.
                    g.DrawImage(emfImg, 0, 0, newWidth, newHeight);
                }
                // The stream is not disposed, because an image created with Image.FromStream needs
                // its stream for as long as the image lives.
                MemoryStream mStream = new MemoryStream();
                newBitmap.Save(mStream, System.Drawing.Imaging.ImageFormat.Bmp);
                newBitmap.Dispose();
                g.Dispose();
                return Image.FromStream(mStream);
            }
            catch (Exception Exp)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(Exp.Message, "imageResize", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
            }
            // Returns null after a logged failure; ShowEMF then stores null as the preview image.
            return null;
        }
		
		private void SetScaling()
		{
            // An empty zoom text changes nothing and does not redraw.
            if (cboScale.Text.Trim() != "")
            {
                try
                {
                    // Strips the percent sign and divides by 100, so "150%" or "150 %" gives 1.5.
                    decimal scale = CLConvertFunctions.ConvertStringToDecimal(cboScale.Text.Replace("%", ""));
                    m_ScaleEmf = (float)scale / (float)100;
                }
                catch (Exception Exp)
                {
                    // An unparsable value falls back to 1.0 and selects "100%". That selection
                    // re-enters SetScaling through SelectedIndexChanged with text that parses.
                    m_ScaleEmf = (float)1;
                    cboScale.SelectedIndex = 4;
                    Logwriter.CLLogwriter.getInstance().WriteLog(Exp.Message, "setScaling", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
                }
                // Redraws the selected page at the new zoom.
                LoadEMPimg();
            }
		}
		
		/// <summary>
		/// Derives the number of pages to print from the mode, range and copies, writes it to
		/// txtPages and calls SetPagePrice. The page total comes from PreviewImages for V2010,
		/// otherwise from m_PageList.
		/// </summary>
		private void CalculatePageSelection()
		{
            if (m_NoCalculatePageSelection == true)
                return;
            int pagesInFolder = 0;
            if (CLPrinterPreview.ProtocolVersion == CLPrinterPreview.ProtocolVersionEnum.V2010)
            {
                if (CLPrinterPreview.PreviewImages != null)
                    pagesInFolder = CLPrinterPreview.PreviewImages.Length;
            }
            else
            {
                if (m_PageList != null)
                    pagesInFolder = m_PageList.Count;
            }

            // Set before the range boxes are written, so their TextChanged events return at once.
            // The flag also stays set in the catch path, which writes the boxes again.
            m_NoCalculatePageSelection = true;
			// In range mode with an empty box nothing is recalculated, and txtPages keeps its
			// previous value.
			if ((txtPrintPageFrom.Text.Trim() != "" && txtPrintPageTo.Text.Trim() != "") || rdPrintAllPages.Checked)
			{
				try
				{
					// All pages: pages × copies; for example, 10 pages and 2 copies give 20.
					if (rdPrintAllPages.Checked)
						txtPages.Text = ((decimal)pagesInFolder * nExemplar.Value).ToString();
					else
					{
                        int firstPage = Convert.ToInt32(txtPrintPageFrom.Text);
                        int lastPage = Convert.ToInt32(txtPrintPageTo.Text);
                        // Range mode: an end above the page count is cut down to it, and the box
                        // is rewritten. For example, with 10 pages, 3 to 15 and 2 copies, the end
                        // becomes 10 and the count is (10 - 3 + 1) × 2 = 16.
                        if (lastPage > pagesInFolder)
                        {
                            txtPrintPageTo.Text = pagesInFolder.ToString();
                            lastPage = pagesInFolder;
                        }
                        // A start of 0 becomes 1, and a start after the end is moved to the end.
                        // The boxes accept only digits, so negative values cannot be typed.
                        if (firstPage == 0)
                        {
                            txtPrintPageFrom.Text = "1";
                            firstPage = 1;
                        }
                        else if (firstPage > lastPage)
                        {
                            txtPrintPageFrom.Text = lastPage.ToString();
                            firstPage = lastPage;
                        }
                        txtPages.Text = ((decimal)(lastPage - firstPage + 1) * nExemplar.Value).ToString();
                    }
					// The price uses the txtPages value written just above.
					SetPagePrice();
				}
				catch (Exception Exp)
                {
					// A non-numeric or overflowing entry resets the range to 1..page count after
					// the message.
					MessageBox.Show(MultiLang.ml.ml_string(55, "Ungültige Eingabe. Der Wert wird zurückgesetzt."), Application.ProductName); 
					txtPrintPageFrom.Text = "1";
                    txtPrintPageTo.Text = pagesInFolder.ToString();
					Logwriter.CLLogwriter.getInstance().WriteLog(Exp.Message, "calculatePageSelection", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
				}
			}
            m_NoCalculatePageSelection = false;
		}
		
		/// <summary>
		/// Fills the printer combo from PrinterPreviewData and selects a default. When printer
		/// names are loaded from the dat file, only printers listed there are shown. A standard
		/// name from that file overrides the IsDefaultPrinter flag.
		/// </summary>
		private void LoadPrinterList()
		{
            try
            {
                //first load the sorted list
                m_PrinterList = ConvertPrinterPreviewDataPrinterListToSortedList(CLPrinterPreview.PrinterPreviewData.PrinterList);

                // Now run through all printers beginning from the lowest price and put them in the combo box
                // but remember the standard printer on the way
                PrinterCBOItem defaultPrinter = null;

                // Must run before the loop, which reads m_PrintersFromDatFile and
                // m_StandardPrinterNameFromDatFile.
                LoadPrinterListFromDatFile();
                if (m_PrinterList != null)
                {
                    foreach (KeyValuePair<string, PrinterCalculationStruct> pair in m_PrinterList)
                    {
                        // No dat file list: every printer is shown, and the one flagged
                        // IsDefaultPrinter becomes the default.
                        if (m_PrintersFromDatFile == null)
                        {
                            // we do not have a printer data file ==> fill the combo box completely
                            PrinterCBOItem newItem = new PrinterCBOItem(pair.Value.PrinterName, pair.Value.PrintServerName);
                            cboPrinter.Items.Add(newItem);
                            if (pair.Value.IsDefaultPrinter)
                                defaultPrinter = newItem;
                        }
                        else
                        {
                            // we do have a printer data file ==> only fill the printers existing in that file.
                            // if a printer is not on this client the user should not see it either (because it
                            // might be the printer of a customer and not of that client).
                            if (m_PrintersFromDatFile.ContainsKey(pair.Value.PrinterName.ToLower()) || (pair.Value.PrintServerName != null &&
                                m_PrintersFromDatFile.ContainsKey(pair.Value.PrinterName.ToLower() + " - " + pair.Value.PrintServerName.ToLower())))
                            {
                                PrinterCBOItem newItem = new PrinterCBOItem(pair.Value.PrinterName, pair.Value.PrintServerName);
                                cboPrinter.Items.Add(newItem);
                                // The printer's own default flag counts only when the dat file
                                // names no standard printer.
                                if (m_StandardPrinterNameFromDatFile == null)
                                {
                                    if (pair.Value.IsDefaultPrinter)
                                        defaultPrinter = newItem;
                                }
                                // A printer matching the dat file's standard name, by either form,
                                // becomes the default. If several match, the last one in list
                                // order wins.
                                if ((m_StandardPrinterNameFromDatFile != null) && (pair.Value.PrinterName.ToLower() == m_StandardPrinterNameFromDatFile.ToLower() || (pair.Value.PrintServerName != null &&
                                    (pair.Value.PrinterName.ToLower() + " - " + pair.Value.PrintServerName.ToLower()) == m_StandardPrinterNameFromDatFile.ToLower())))
                                {
                                    defaultPrinter = newItem;
                                }
                            }
                        }
                    }
                    // The combo is sorted, so its order can differ from the loop order. The
                    // default is therefore selected by item reference, not by position.
                    if ((cboPrinter.Items.Count > 0) && (defaultPrinter != null))
                        cboPrinter.SelectedItem = defaultPrinter;
                }
            }
            catch (Exception Exp)
			{
				Logwriter.CLLogwriter.getInstance().WriteLog(Exp.Message, "loadPrinterList", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
			}
		}
		
		public override void LoadPageList()
		{
            // Marshals to the UI thread synchronously when called from another thread.
            if (this.InvokeRequired)
            {
                NoArgumentsDelegate del = new NoArgumentsDelegate(LoadPageList);
                this.Invoke(del);
            }
            else
            {
                if (CLPrinterPreview.ProtocolVersion == CLPrinterPreview.ProtocolVersionEnum.V2010)
                {
                    //The Treeview
                    try
                    {
                        tvPageList.Nodes.Clear();
                        // A single root node "Seiten" holds one child per page.
                        // tvPageList_AfterSelect ignores the root and uses each child's index as
                        // the page number.
                        TreeNode NodeData = tvPageList.Nodes.Add(MultiLang.ml.ml_string(56, "Seiten"));
                        // Without images the tree holds only the root, and the page boxes keep
                        // their values.
                        if (CLPrinterPreview.PreviewImages == null)
                            return;
                        for (int i = 0; i < CLPrinterPreview.PreviewImages.Length; i++)
                        {
                            NodeData.Nodes.Add(MultiLang.ml.ml_string(27, "Seite:") + " " + (i + 1).ToString());
                        }
                        // Selecting the first child raises AfterSelect, which draws page 1.
                        if (CLPrinterPreview.PreviewImages.Length > 0)
                        {
                            tvPageList.ExpandAll();
                            //Just select the first page
                            tvPageList.SelectedNode = tvPageList.Nodes[0].Nodes[0];
                            tvPageList.Select();
                        }
                        // Writing the range boxes raises their TextChanged events, which run
                        // CalculatePageSelection.
                        txtPages.Text = CLPrinterPreview.PreviewImages.Length.ToString();
                        txtPrintPageFrom.Text = "1";
                        txtPrintPageTo.Text = CLPrinterPreview.PreviewImages.Length.ToString();
                    }
                    catch (Exception Exp)
                    {
                        Logwriter.CLLogwriter.getInstance().WriteLog(Exp.Message, "PreviewFRM.LoadPageList(V2010)", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
                    }
                }
                else
                {
                    //The Treeview
                    try
                    {
                        tvPageList.Nodes.Clear();
                        // A missing folder leaves the tree empty, without a root node, and adds no
                        // pages.
                        if (Directory.Exists(CLPrinterPreview.PrinterPreviewData.EMFfolderUrl))
                        {
                            DirectoryInfo myDir = new DirectoryInfo(CLPrinterPreview.PrinterPreviewData.EMFfolderUrl);
                            // EMF pages come first and JPG pages after them. Each group is sorted
                            // by file name, ignoring case; for example b.emf, a.jpg and a.emf give
                            // a.emf, b.emf, a.jpg.
                            FileInfo[] myEMFs1 = myDir.GetFiles("*.emf");
                            FileInfo[] myEMFs3 = myDir.GetFiles("*.jpg");
                            // the pages in name order, as Windows lists them
                            Comparison<FileInfo> byName = (a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
                            Array.Sort(myEMFs1, byName);
                            Array.Sort(myEMFs3, byName);
                            FileInfo[] myEMFs4 = new FileInfo[myEMFs1.Length + myEMFs3.Length];
                            int curArrayPos = 0;
                            foreach (FileInfo myEMF in myEMFs1)
                            {
                                myEMFs4[curArrayPos++] = myEMF;
                            }
                            foreach (FileInfo myEMF in myEMFs3)
                            {
                                myEMFs4[curArrayPos++] = myEMF;
                            }

                            TreeNode NodeData = tvPageList.Nodes.Add(MultiLang.ml.ml_string(56, "Seiten"));
                            int i = 0;
                            if (myEMFs4.Length > 0)
                            {
                                // Drops blank pages from the end only, repeating until the last
                                // page has content. With five files where the last two are blank,
                                // three pages remain. Blank pages in the middle are kept, and if
                                // all pages are blank none remain.
                                bool hasToCheckEMPEmpty = true;
                                while (hasToCheckEMPEmpty && myEMFs4.Length > 0)
                                {
                                    if (IsEMFEmpty(myEMFs4[myEMFs4.Length - 1]))
                                    {
                                        hasToCheckEMPEmpty = true;
                                        FileInfo[] myEMFs5 = new FileInfo[myEMFs4.Length - 1];
                                        for (int j = 0; j < myEMFs5.Length; j++)
                                            myEMFs5[j] = myEMFs4[j];
                                        myEMFs4 = myEMFs5;
                                    }
                                    else
                                    {
                                        hasToCheckEMPEmpty = false;
                                    }
                                }
                            }
                            foreach (FileInfo myEMF in myEMFs4)
                            {
                                // Path and size are added at the same index, so the two lists stay
                                // parallel.
                                m_PageList.Add(myEMF.FullName);
                                m_PageFileInfoList.Add(myEMF.Length);
                                i++;
                                NodeData.Nodes.Add(MultiLang.ml.ml_string(27, "Seite:") + " " + i.ToString());
                            }
                            if (m_PageList.Count > 0)
                            {
                                tvPageList.ExpandAll();
                                //Just select the first page
                                tvPageList.SelectedNode = tvPageList.Nodes[0].Nodes[0];
                                tvPageList.Select();
                            }
                            // Page count and range boxes are set to the whole document, 1..count.
                            txtPages.Text = m_PageList.Count.ToString();
                            txtPrintPageFrom.Text = "1";
                            txtPrintPageTo.Text = m_PageList.Count.ToString();
                        }
                    }
                    catch (Exception Exp)
                    {
                        Logwriter.CLLogwriter.getInstance().WriteLog(Exp.Message, "PreviewFRM.LoadPageList(V2008)", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
                    }

                }
            }
		}

		/// <summary>
		/// Treats a page as empty when a small rendering of it, about 50 px wide, contains only
		/// white pixels. height is the width reduction factor, and height2 is the page height
		/// divided by it. For example, a 2100×2970 page gives a factor of 42 and a 50×70 thumbnail.
		/// </summary>
		private bool IsEMFEmpty(FileInfo fi)
		{
			Image emfImg = System.Drawing.Image.FromFile(fi.FullName);
			int width = 50; //only grab a 50*(50/(Aspect Ratio of the Image)) part of the image
			int height = emfImg.Width / width;
			int height2 = emfImg.Height / height; 
			// ImageResize applies the current m_ScaleEmf. During page loading this is still its
			// starting value of 1.0.
			Image newBitmap = ImageResize(emfImg, new System.Drawing.Size(width, height2));
			Bitmap myBitmap = new Bitmap(newBitmap);
			for (int j = 0; j < height2; j++)
			{
				for (int x = 0; x < width; x++)
				{
					Color wsColor = myBitmap.GetPixel(x, j);
					// A ToArgb value of -1 is opaque white, the fill colour of ImageResize. The
					// first pixel with any other value proves the page has content.
					if (wsColor.ToArgb() != -1)
					{
						myBitmap.Dispose();
						newBitmap.Dispose();
						emfImg.Dispose();
						return false;
					}
				}
			}
			myBitmap.Dispose();
			newBitmap.Dispose();
			emfImg.Dispose();
			return true;
		}

		/// <summary>
		/// Prices the current selection for the selected printer: it reads the page count from
		/// txtPages, which already includes copies, and subtracts free pages when they apply. It
		/// enables only the colour modes that have a price, then picks the flat or block price for
		/// the mode and writes the price per page and the total. Without a selected printer it does
		/// nothing.
		/// </summary>
		private void SetPagePrice()
		{
            if (cboPrinter.SelectedIndex == -1)
                return;
            // From here on, radio button changes made below do not trigger a nested SetPagePrice
            // call.
            m_NoCheckPriceChangeEvent = true;
            decimal pageCount = 0;
			decimal pricePerPage = 0;
			try
			{
				if (txtPages.Text.Trim() != "")
                    pageCount = CLConvertFunctions.ConvertStringToDecimal(txtPages.Text);
                if (cboPrinter.Items.Count > 0)
				{
					// The SortedList indexer throws for an unknown key. The outer catch logs that,
					// and the flag is still cleared at the end.
					PrinterCalculationStruct myPrinter = m_PrinterList[cboPrinter.Text];
					if (myPrinter == null)
                    {
                        m_NoCheckPriceChangeEvent = false;
                        return;
                    }

                    // On a locked client, a printer with free lock-screen printing shows the free
                    // page count and deducts it from the pages to pay, with a minimum of 0. The
                    // total-price row moves down to make room. For example, 12 pages with 5 free
                    // leaves 7 to pay.
                    if (myPrinter.FreePrintingOnLockScreen == true && CLPrinterPreview.IsClientLocked == true)
                    {
                        lblFreePrintsCount.Visible = true;
                        txtFreePrintsCount.Visible = true;
                        lblPriceComplete.Location = new Point(7, 95);
                        txtPricePrint.Location = new Point(128, 92);
                        txtFreePrintsCount.Text = myPrinter.FreePrintingOnLockScreenPageCount.ToString();
                        pageCount = pageCount - myPrinter.FreePrintingOnLockScreenPageCount;
                        if (pageCount < 0)
                            pageCount = 0;
                    }
                    else
                    {
                        lblFreePrintsCount.Visible = false;
                        txtFreePrintsCount.Visible = false;
                        lblPriceComplete.Location = new Point(7, 69);
                        txtPricePrint.Location = new Point(128, 64);
                    }

                    // A price of -1 disables that colour mode. Flat prices decide this when there
                    // is no block list; otherwise the first block does.
                    if (myPrinter.BlockPriceList == null || myPrinter.BlockPriceList.Count == 0)
                    {
                        if (myPrinter.PagePriceColor != -1)
                        {
                            rdPrintColor.Enabled = true;
                        }
                        else
                        {
                            rdPrintColor.Enabled = false;
                            // Forced to black/white when colour has no price. The guard flag
                            // suppresses the resulting CheckedChanged.
                            rdPrintBlackWhite.Checked = true;
                        }
                        if (myPrinter.PagePrice != -1)
                        {
                            rdPrintBlackWhite.Enabled = true;
                        }
                        else
                        {
                            rdPrintBlackWhite.Enabled = false;
                            // Switches to colour only if colour is available. If neither mode has
                            // a price, both are disabled and the check state stays as it was.
                            if (rdPrintColor.Enabled == true)
                                rdPrintColor.Checked = true;
                        }
                    }
                    else
                    {
                        PrinterBlockPriceListStruct myFirstBlock = myPrinter.BlockPriceList[0];
                        if (myFirstBlock.PriceColor != -1)
                        {
                            rdPrintColor.Enabled = true;
                        }
                        else
                        {
                            rdPrintColor.Enabled = false;
                            rdPrintBlackWhite.Checked = true;
                        }
                        if (myFirstBlock.Price != -1)
                        {
                            rdPrintBlackWhite.Enabled = true;
                        }
                        else
                        {
                            rdPrintBlackWhite.Enabled = false;
                            if (rdPrintColor.Enabled == true)
                                rdPrintColor.Checked = true;
                        }
                    }

                    // Black/white is used only while it is both checked and enabled; every other
                    // case prices colour.
                    if (rdPrintBlackWhite.Checked == true && rdPrintBlackWhite.Enabled == true)
                    {
                        if (myPrinter.BlockPriceList == null || myPrinter.BlockPriceList.Count == 0)
                        {
                            pricePerPage = m_PrinterList[cboPrinter.Text].PagePrice;
                        }
                        else
                        {
                            foreach (PrinterBlockPriceListStruct Block in myPrinter.BlockPriceList)
                            {
                                // Finds the block containing the page count, with both bounds
                                // inclusive. For example, 16 pages with blocks 1–10 at 0.20 and
                                // 11–50 at 0.15 gives 0.15, and a total of 2.40. If no block
                                // matches, the price per page stays 0.
                                if (pageCount >= Block.From && pageCount <= Block.To)
                                {
                                    pricePerPage = Block.Price;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (myPrinter.BlockPriceList == null || myPrinter.BlockPriceList.Count == 0)
                        {
                            pricePerPage = m_PrinterList[cboPrinter.Text].PagePriceColor;
                        }
                        else
                        {
                            foreach (PrinterBlockPriceListStruct Block in myPrinter.BlockPriceList)
                            {
                                if (pageCount >= Block.From && pageCount <= Block.To)
                                {
                                    pricePerPage = Block.PriceColor;
                                    break;
                                }
                            }
                        }
                    }
                    txtPricePage.Text = pricePerPage.ToString("0.00");
                }
				// Total = pages to pay × price per page, with two decimals.
				if (txtPricePage.Text.Trim() != "")
					txtPricePrint.Text = (pageCount * pricePerPage).ToString("0.00");
			} 
			catch (Exception Exp)
			{
				Logwriter.CLLogwriter.getInstance().WriteLog(Exp.Message, "setPagePrice", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
			}
            m_NoCheckPriceChangeEvent = false;
        }

        public override void SetFaxPrice(decimal price, decimal pricePerPage, bool isPricePerMinute)
        {
            // May be called from a non-UI thread. The call is repeated on the UI thread through a
            // synchronous Invoke.
            if (this.InvokeRequired)
            {
                SetFaxPriceDelegate del = new SetFaxPriceDelegate(SetFaxPrice);
                this.Invoke(del, new object[] { price, pricePerPage, isPricePerMinute });
            }
            else
            {
                // Per minute: the rate comes from price, not from pricePerPage, and no total is
                // shown. btnOK_Click later charges pages × this rate.
                if ( isPricePerMinute )
                {
                    lblPricePerPageOrMinute.Text = MultiLang.ml.ml_string(68, "Preis pro Minute:");
                    txtPricePage.Text = price.ToString("0.00");
                    txtPricePrint.Text = "";
                    m_FaxPriceType = FaxPriceTypeEnum.PerMinute;
                }
                else
                {
                    lblPricePerPageOrMinute.Text = MultiLang.ml.ml_string(23, "Preis pro Seite:");
                    txtPricePage.Text = pricePerPage.ToString("0.00");
                    txtPricePrint.Text = price.ToString("0.00");
                    // m_FaxPriceType tells btnOK_Click how to compute the amount for the credit
                    // check. Until a price arrives the type stays as it is.
                    m_FaxPriceType = FaxPriceTypeEnum.PerPage;
                }
            }
        }

		private void LoadEMPimg()
        {
            // Draws m_SelectedPage from the active source. An index beyond the available pages
            // draws nothing.
            if (CLPrinterPreview.ProtocolVersion == CLPrinterPreview.ProtocolVersionEnum.V2010)
            {
                if (CLPrinterPreview.PreviewImages != null && CLPrinterPreview.PreviewImages.Length > m_SelectedPage)
                {
                    // False keeps the shared preview image alive after drawing.
                    ShowEMF(CLPrinterPreview.PreviewImages[m_SelectedPage], false);
                }
            }
            else
            {
                if (m_PageList != null && (m_PageList.Count > m_SelectedPage))
                    ShowEMF(m_PageList[m_SelectedPage].ToString());
            }
		}
		
		private void rdPrintAllPages_CheckedChanged(object sender, EventArgs e)
		{
			SetPageSettingGroupBox();
			CalculatePageSelection();
		}
		
		private void btnCancel_Click(object sender, EventArgs e)
		{
			// Close raises FormClosing, which may ask for confirmation and can cancel.
			this.Close();
		}
		
		private void btnOK_Click(object sender, EventArgs e)
		{
            // A negative total aborts without a message and is only logged.
            if (CLConvertFunctions.ConvertStringToDecimal(txtPricePrint.Text) < 0)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog("Print-Price < 0. Aborting print.", "PreviewFrm.btnOK_Click", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
                return;
            }
            if (rbPrinter.Checked && (cboPrinter.Text == ""))
            {
                MessageBox.Show(MultiLang.ml.ml_string(62, "Bitte wählen Sie einen Drucker aus."), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (rbFax.Checked && (txtFaxNumber.Text == ""))
            {
                MessageBox.Show(MultiLang.ml.ml_string(69, "Bitte geben Sie eine Faxnummer ein."), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // V2010: the chosen page range and printer settings are stored in CLPrinterPreview
            // fields, then CheckCredit is called with the amount. OK stays disabled while the
            // credit is checked.
            if (CLPrinterPreview.ProtocolVersion == CLPrinterPreview.ProtocolVersionEnum.V2010)
            {
                if (CLPrinterPreview.PreviewImages == null || CLPrinterPreview.PreviewImages.Length == 0)
                    return;
                btnOK.Enabled = false;
                lblStatus.Text = MultiLang.ml.ml_string(58, "Guthaben wird überprüft ...");
                if (rdPrintOnlyPage.Checked == true)
                {
                    // The boxes are 1-based and the stored pages 0-based, so "3" to "5" becomes
                    // FromPage 2 and ToPage 4.
                    CLPrinterPreview.FromPage = Convert.ToInt32(txtPrintPageFrom.Text.Trim()) - 1;
                    CLPrinterPreview.ToPage = Convert.ToInt32(txtPrintPageTo.Text.Trim()) - 1;
                }
                else
                {
                    CLPrinterPreview.FromPage = 0;
                    CLPrinterPreview.ToPage = CLPrinterPreview.PreviewImages.Length - 1;
                }
                // Combo items normally carry the printer and its server; plain text is used
                // otherwise, and the server is then left unchanged.
                if (this.cboPrinter.SelectedItem is PrinterCBOItem)
                {
                    CLPrinterPreview.EmfPrinter = (this.cboPrinter.SelectedItem as PrinterCBOItem).PrinterName;
                    CLPrinterPreview.EmfPrinterPrintServer = (this.cboPrinter.SelectedItem as PrinterCBOItem).PrintServerName;
                }
                else
                {
                    CLPrinterPreview.EmfPrinter = cboPrinter.Text;
                }
                decimal copies = nExemplar.Value;
                CLPrinterPreview.EmfCopies = copies.ToString();
                CLPrinterPreview.IsColorPrinting = rdPrintColor.Checked;
                if (rbPrinter.Checked)
                {
                    // For printing, the amount is the total shown in the dialog.
                    CLPrinterPreview.CheckCredit(CLPrinterPreview.ConvertStringToDecimal(txtPricePrint.Text));
                }
                else
                {
                    switch (m_FaxPriceType)
                    {
                        case FaxPriceTypeEnum.PerMinute:
                            // Per-minute fax: the amount is txtPages × rate. The variable holds
                            // the page count, not a start page; for example, 4 pages at 0.50 give
                            // 2.00.
                            int fromPage = Convert.ToInt32(txtPages.Text);
                            decimal pricePerPage = CLPrinterPreview.ConvertStringToDecimal(txtPricePage.Text);
                            CLPrinterPreview.CheckCredit(fromPage * pricePerPage);
                            break;
                        case FaxPriceTypeEnum.PerPage:
                            CLPrinterPreview.CheckCredit(CLPrinterPreview.ConvertStringToDecimal(txtPricePrint.Text));
                            break;
                        // No fax price has been requested yet, so the user is asked to update it
                        // first and OK is enabled again.
                        case FaxPriceTypeEnum.Unknown:
                        default:
                            MessageBox.Show(MultiLang.ml.ml_string(70, "Bitte lassen Sie zuerst den Preis aktualisieren."), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            this.EnableOkButton(true);
                            break;
                    }
                }
            }
            else
            {
                // File-based protocol: the selected page files and their sizes are handed over,
                // then the credit is checked the same way as above.
                if (m_PageList == null || m_PageList.Count == 0)
                    return;
                btnOK.Enabled = false;
                String fileInfo = null;
                lblStatus.Text = MultiLang.ml.ml_string(58, "Guthaben wird überprüft ...");
                if (rdPrintOnlyPage.Checked == true)
                {
                    int fromPage = Convert.ToInt32(txtPrintPageFrom.Text.Trim());
                    int toPage = Convert.ToInt32(txtPrintPageTo.Text.Trim());
                    bool isActPage = false;
                    ArrayList myEMFList = new ArrayList();
                    // Collects pages from the 1-based start up to the end: i is 0-based, so i <
                    // toPage means page i+1 ≤ toPage. For example, 2 to 4 of 5 pages gives indices
                    // 1, 2 and 3.
                    for (int i = 0; i < m_PageList.Count; i++)
                    {
                        if ((i + 1) == fromPage)
                        {
                            isActPage = true;
                            myEMFList.Add(m_PageList[i]);
                            fileInfo += m_PageFileInfoList[i] + "|";
                        }
                        else if (isActPage && i < toPage)
                        {
                            myEMFList.Add(m_PageList[i]);
                            fileInfo += m_PageFileInfoList[i] + "|";
                        }
                    }
                    // A start beyond the last page selects nothing, so the dialog returns to its
                    // ready state.
                    if (fileInfo == null)
                    {
                        lblStatus.Text = MultiLang.ml.ml_string(54, "Bereit zum Ausdrucken");
                        btnOK.Enabled = true;
                        return;
                    }
                    CLFileTransfer.EmfPathList = myEMFList;
                }
                else
                {
                    // All pages: the page list itself is passed on, and every file size is joined.
                    CLFileTransfer.EmfPathList = m_PageList;
                    for (int i = 0; i < m_PageFileInfoList.Count; i++)
                    {
                        fileInfo += m_PageFileInfoList[i] + "|";
                    }
                }
                if (this.cboPrinter.SelectedItem is PrinterCBOItem)
                {
                    CLPrinterPreview.EmfPrinter = (this.cboPrinter.SelectedItem as PrinterCBOItem).PrinterName;
                    CLPrinterPreview.EmfPrinterPrintServer = (this.cboPrinter.SelectedItem as PrinterCBOItem).PrintServerName;
                }
                else
                {
                    CLPrinterPreview.EmfPrinter = cboPrinter.Text;
                }
                // Removes the trailing separator, for example "1200|3400|" becomes "1200|3400".
                CLPrinterPreview.EmfFileInfo = fileInfo.Substring(0, fileInfo.Length - 1);
                decimal copies = nExemplar.Value;
                CLPrinterPreview.EmfCopies = copies.ToString();
                CLPrinterPreview.IsColorPrinting = this.rdPrintColor.Checked;
                if (rbPrinter.Checked)
                {
                    CLPrinterPreview.CheckCredit(CLPrinterPreview.ConvertStringToDecimal(txtPricePrint.Text));
                }
                else
                {
                    switch (m_FaxPriceType)
                    {
                        case FaxPriceTypeEnum.PerMinute:
                            int fromPage = Convert.ToInt32(txtPages.Text);
                            decimal pricePerPage = CLPrinterPreview.ConvertStringToDecimal(txtPricePage.Text);
                            CLPrinterPreview.CheckCredit(fromPage * pricePerPage);
                            break;
                        case FaxPriceTypeEnum.PerPage:
                            CLPrinterPreview.CheckCredit(CLPrinterPreview.ConvertStringToDecimal(txtPricePrint.Text));
                            break;
                        case FaxPriceTypeEnum.Unknown:
                        default:
                            MessageBox.Show(MultiLang.ml.ml_string(70, "Bitte lassen Sie zuerst den Preis aktualisieren."), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            this.EnableOkButton(true);
                            break;
                    }
                }
            }
		}
		
		private void tvPageList_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// The root node "Seiten" is not a page. A child's Index is the 0-based page number.
			if (e.Node != tvPageList.Nodes[0])
			{
				m_SelectedPage = e.Node.Index;
				LoadEMPimg();
			}
		}
		
		private void cboPrinter_SelectedIndexChanged(object sender, EventArgs e)
		{
            // Prices are only recalculated after loading; during loading LoadPreviewData takes
            // care of it.
            if (m_IsLoaded)
            {
                SetPagePrice();
            }
            // The server name is kept even before loading ends, so a later print server connection
            // uses it.
            if (this.cboPrinter.SelectedItem is PrinterCBOItem)
            {
                m_SelectedPrintersPrintServerName = (this.cboPrinter.SelectedItem as PrinterCBOItem).PrintServerName;
            }
		}
		
		private void nExemplar_ValueChanged(object sender, EventArgs e)
		{
			// Copies change the page count and therefore the price.
			CalculatePageSelection();
		}

		private void txtPrintPageFrom_TextChanged(object sender, EventArgs e)
		{
			CalculatePageSelection();
		}
		
		private void txtPrintPageTo_TextChanged(object sender, EventArgs e)
		{
			CalculatePageSelection();
		}

        private void rdPrintBlackWhite_CheckedChanged(object sender, EventArgs e)
        {
            // Ignores changes made by SetPagePrice itself.
            if (m_NoCheckPriceChangeEvent == true)
                return;
            SetPagePrice();
        }

		private void txtPrintPageFrom_Leave(object sender, EventArgs e)
		{
            // In range mode an empty start box is refilled with 1.
            if (rdPrintOnlyPage.Checked == true && (txtPrintPageFrom.Text.Trim() == ""))
			{
				txtPrintPageFrom.Text = "1";
			}
		}
		
		private void txtPrintPageTo_Leave(object sender, EventArgs e)
		{
			// In range mode an empty end box is refilled with the last page number of the active
			// source.
			if (CLPrinterPreview.ProtocolVersion == CLPrinterPreview.ProtocolVersionEnum.V2010)
            {
			    if (rdPrintOnlyPage.Checked == true && (txtPrintPageTo.Text.Trim() == "") && CLPrinterPreview.PreviewImages != null)
			    {
				    txtPrintPageTo.Text = CLPrinterPreview.PreviewImages.Length.ToString();
			    }
            }
            else
            {
                if (rdPrintOnlyPage.Checked == true && (txtPrintPageTo.Text.Trim() == ""))
                {
                    txtPrintPageTo.Text = m_PageList.Count.ToString();
                }
            }
		}
		
		private void panelMiddle_Resize(object sender, EventArgs e)
		{
            // The picture box fills the middle panel to the right of the page list, with fixed
            // margins. The page is then redrawn to fit the new size.
            int EMFPreviewHeight = panelMiddle.Height - 6;
            int EMFPreviewWidth = panelMiddle.Width - panelMiddleLeft.Width - 16;
            EMFPreview.Size = new Size(EMFPreviewWidth, EMFPreviewHeight);
            LoadEMPimg();
		}
		
		private void EMFPreview_MouseDown(object sender, MouseEventArgs e)
		{
			// Without pages there is nothing to pan.
			if (CLPrinterPreview.ProtocolVersion == CLPrinterPreview.ProtocolVersionEnum.V2010)
            {
			    if (CLPrinterPreview.PreviewImages == null || CLPrinterPreview.PreviewImages.Length == 0)
				    return;
            }
            else
            {
                if (m_PageList == null || m_PageList.Count == 0)
                    return;
            }
			EMFPreview.Cursor = Cursors.NoMove2D;
			// The start point is recorded only when zoomed above 100%. At 100% or less the whole
			// page is visible.
			if (m_ScaleEmf > 1)
			{
				m_MoveStart.X = e.X;
				m_MoveStart.Y = e.Y;
			}
		}
		
		private void EMFPreview_MouseUp(object sender, MouseEventArgs e)
		{
            if (CLPrinterPreview.ProtocolVersion == CLPrinterPreview.ProtocolVersionEnum.V2010)
            {
                if (CLPrinterPreview.PreviewImages == null || CLPrinterPreview.PreviewImages.Length == 0)
                    return;
            }
            else
            {
                if (m_PageList == null || m_PageList.Count == 0)
                    return;
            }
			EMFPreview.Cursor = Cursors.Hand;
			// Panning happens on mouse-up: the end point is recorded and the redraw in ImageResize
			// applies the drag distance once.
			if (m_IsMove)
			{
				m_MoveEnd.Y = e.Y;
				m_MoveEnd.X = e.X;
				LoadEMPimg();
			}
		}
		
		private void EMFPreview_MouseMove(object sender, MouseEventArgs e)
		{
            if (CLPrinterPreview.ProtocolVersion == CLPrinterPreview.ProtocolVersionEnum.V2010)
            {
                if (CLPrinterPreview.PreviewImages == null || CLPrinterPreview.PreviewImages.Length == 0)
                    return;
            }
            else
            {
                if (m_PageList == null || m_PageList.Count == 0)
                    return;
            }
			// A pan counts only while dragging with the left button on a zoomed page.
			if (e.Button == MouseButtons.Left && m_ScaleEmf > 1)
			{
                m_IsMove = true;
			}            
		}
		
		private void cboScale_SelectedIndexChanged(object sender, EventArgs e)
		{
			SetScaling();
		}
		
		private void cboScale_KeyPress(object sender, KeyPressEventArgs e)
		{
			byte[] myByte = new byte[1];
			myByte[0] = 13;
			// Character code 13 is a carriage return, the key that confirms a typed zoom value.
			if (e.KeyChar == Convert.ToInt32(myByte[0]))
			{
                try
                {
                    // A typed "120" or "120%" gives 1.2, and the text is rewritten as "120 %".
                    // SetScaling then parses that text again.
                    decimal cboValue = CLConvertFunctions.ConvertStringToDecimal(cboScale.Text.Replace("%", ""));
                    m_ScaleEmf = (float)cboValue / (float)100;
                    cboScale.Text = cboValue.ToString() + " %";
                    SetScaling();
                }
                catch (Exception Exp)
                {
                    // An unparsable value selects "100%", which redraws through
                    // SelectedIndexChanged.
                    cboScale.SelectedIndex = 4;
                    Logwriter.CLLogwriter.getInstance().WriteLog(Exp.Message, "cboScale_KeyPress", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
                }
			}
		}
		
		private void btnBigger_Click(object sender, EventArgs e)
		{
			if (cboScale.Text.Trim() == "")
				cboScale.SelectedIndex = 4;
            try
			{
				// Doubles the current percentage, so "100%" becomes 200. The assignment to
				// m_ScaleEmf below is replaced by SetScaling, which parses the new text "200 % "
				// into 2.0.
				int Val = (int)Math.Round(CLConvertFunctions.ConvertStringToDecimal(cboScale.Text.Replace("%", "")) * 2, 0);
				cboScale.Text = Val.ToString() + " % ";
                m_ScaleEmf = Val;
				SetScaling();
			}
			catch (Exception Exp)
			{
				Logwriter.CLLogwriter.getInstance().WriteLog(Exp.Message, "btnBigger_Click", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
			}
		}
		
		private void btnSmaler_Click(object sender, EventArgs e)
		{
			if (cboScale.Text.Trim() == "")
				cboScale.SelectedIndex = 4;
			try
			{
                // Halves the percentage with Math.Round, which rounds halves to even: "25%"
                // becomes 12, and "10%" becomes 5.
                int Val = (int)Math.Round(CLConvertFunctions.ConvertStringToDecimal(cboScale.Text.Replace("%", "")) / 2, 0);
				cboScale.Text = Val.ToString() + " % ";
                m_ScaleEmf = Val;
                SetScaling();
			}
			catch (Exception Exp)
			{
				Logwriter.CLLogwriter.getInstance().WriteLog(Exp.Message, "btnSmaller_Click", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
			}
		}
		
		private void PreviewFRM_Closed(object sender, EventArgs e)
		{
            // Unregisters the form and closes both sockets once the dialog is gone.
            CLPrinterPreview.myPreviewFrm = null;
            CLPrinterPreview.CloseServerSocket();
            CLPrinterPreview.ClosePrintServerSocket();
		}

		private void PreviewFRM_Resize(object sender, EventArgs e)
		{
			try
			{
				// The page list takes all height above the bottom panel; if that fails it falls
				// back to 344 px.
				tvPageList.Height = (panelMiddleLeft.Height - panelMiddleLeftBottom.Height);
			}
			catch (Exception Exp)
			{
				tvPageList.Height = 344;
				Logwriter.CLLogwriter.getInstance().WriteLog(Exp.Message, "Resize", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
			}
		}

        private void btnOK_EnabledChanged(object sender, EventArgs e)
        {
            // The flag is cleared before reconnecting, so further enable changes do not reconnect
            // again. The print server of the selected printer is used, or "" when no preview form
            // is registered.
            if (CLPrinterPreview.isCloseServerSocket == true)
            {
                CLPrinterPreview.isCloseServerSocket = false;
                if (CLPrinterPreview.myPreviewFrm == null)
                    CLPrinterPreview.InitializeConnectionToPrintServer("");
                else
                    CLPrinterPreview.InitializeConnectionToPrintServer(CLPrinterPreview.myPreviewFrm.GetPrintServerNameForSelectedPrinter());
            }
        }

        private void PreviewFRM_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Load current culture here and not when creating the delegate (because the culture
            // might changea in the meantime ==> the message boxes would be in the older culture again)
            try
            {
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(CLRuntimeSettings.GetInstance().ActualClientLanguage);
            }
            catch
            {
            }

            try
            {
                // The confirmation is asked only for user-initiated closing, and only when not
                // suppressed. Answering No cancels closing and clears m_IsClosingQuestionShown
                // again.
                if (m_DoNotAskForClose == false)
                {
                    if (e.CloseReason == CloseReason.UserClosing)
                    {
                        m_IsClosingQuestionShown = true;
                        if (MessageBox.Show(MultiLang.ml.ml_string(89, "Möchten Sie den Druckvorgang wirklich abbrechen?"), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                        {
                            e.Cancel = true;
                            m_IsClosingQuestionShown = false;
                            return;
                        }
                    }
                }
                // Cleanup on close. V2010 asks the print server to delete the job unless
                // PreventPrintJobDeletion is set; the file-based protocol deletes the page folder
                // recursively. Failures are ignored.
                if (CLPrinterPreview.ProtocolVersion == CLPrinterPreview.ProtocolVersionEnum.V2010)
                {
                    if (CLPrinterPreview.CommToPrintServer != null && !CLPrinterPreview.PreventPrintJobDeletion)
                    {
                        // The request is the command, ClientCommunication.cTXTSep, then the job
                        // id.
                        CLPrinterPreview.CommToPrintServer.SendData("REQUESTDELETEPRINTJOB" + ClientCommunication.cTXTSep + CLPrinterPreview.PrintJobID);
                    }
                }
                else
                {
                    Directory.Delete(CLPrinterPreview.PrinterPreviewData.EMFfolderUrl, true);
                }
            }
            catch
            {
            }
        }

        private void PreviewFRM_Shown(object sender, EventArgs e)
        {
            this.SetTopLevel(true);
            // A second timer calls BringToFrontTimer_Tick every 2000 ms.
            m_BringToFrontTimer = new System.Windows.Forms.Timer();
            m_BringToFrontTimer.Interval = 2000;
            m_BringToFrontTimer.Tick += new EventHandler(BringToFrontTimer_Tick);
            m_BringToFrontTimer.Start();
        }

        private void rbPrinter_CheckedChanged(object sender, EventArgs e)
        {
            // The printer choice and colour mode are usable only in printer mode. Checking it also
            // restores the per-page label and recalculates the price.
            this.cboPrinter.Enabled = this.rbPrinter.Checked;
            this.lblPrintType.Enabled = this.rbPrinter.Checked;
            this.rdPrintBlackWhite.Enabled = this.rbPrinter.Checked;
            this.rdPrintColor.Enabled = this.rbPrinter.Checked;
            if ( this.rbPrinter.Checked )
            {
                this.lblPricePerPageOrMinute.Text = MultiLang.ml.ml_string(23, "Preis pro Seite:");
                this.CalculatePageSelection();
            }
        }

        private void rbFax_CheckedChanged(object sender, EventArgs e)
        {
            // The fax number and price button are usable only in fax mode. The price boxes are
            // cleared until a fax price arrives through SetFaxPrice.
            this.txtFaxNumber.Enabled = this.rbFax.Checked;
            this.btnRequestFaxPrice.Enabled = this.rbFax.Checked;
            if ( this.rbFax.Checked )
            {
                this.txtPricePage.Text = "";
                this.txtPricePrint.Text = "";
            }
        }

        private void btnRequestFaxPrice_Click(object sender, EventArgs e)
        {
            // The fax price request uses the same page count as printing, including copies.
            int pageCount = GetPagesToPrintCount();
            CLPrinterPreview.RequestFaxPrice( this.txtFaxNumber.Text, pageCount );
        }

        /// <summary>
        /// Like CalculatePageSelection, but without writing any box. Empty or unparsable range
        /// boxes count as 0. For example, 6 pages and 2 copies in all-pages mode give 12, and the
        /// range 2 to 4 with one copy gives 3. Without pages the result is 0.
        /// </summary>
        private int GetPagesToPrintCount()
        {
            int pagesInFolder = 0;
            if (CLPrinterPreview.ProtocolVersion == CLPrinterPreview.ProtocolVersionEnum.V2010)
            {
                if (CLPrinterPreview.PreviewImages == null || CLPrinterPreview.PreviewImages.Length == 0)
                    return 0;
                pagesInFolder = CLPrinterPreview.PreviewImages.Length;
            }
            else
            {
                if (m_PageList == null || m_PageList.Count == 0)
                    return 0;
                pagesInFolder = m_PageList.Count;
            }
            if (rdPrintAllPages.Checked == true)
            {
                return pagesInFolder * (int)this.nExemplar.Value;
            }
            else
            {
                int firstPage = 0;
                int lastPage = 0;
                try
                {
                    firstPage = Convert.ToInt32(txtPrintPageFrom.Text);
                }
                catch
                {
                }
                try
                {
                    lastPage = Convert.ToInt32(txtPrintPageTo.Text);
                }
                catch
                {
                }
                // At most one of these three adjustments applies per call, in the order shown.
                if (firstPage == 0)
                {
                    firstPage = 1;
                }
                else if (firstPage > lastPage)
                {
                    firstPage = lastPage;
                }
                else if (lastPage > pagesInFolder)
                {
                    lastPage = pagesInFolder;
                }
                return (lastPage - firstPage + 1) * (int)this.nExemplar.Value;
            }
        }

        public override string GetPrintServerNameForSelectedPrinter()
        {
            return m_SelectedPrintersPrintServerName;
        }

        protected override void ml_UpdateControls()
        {
            // The base class updates its own texts first; then each control gets the text for its
            // id in the current language.
            base.ml_UpdateControls();
            this.Text = MultiLang.ml.ml_string(1, "Druckvorschau");
            btnCancel.Text = MultiLang.ml.ml_string(2, "Abbrechen");
            btnOK.Text = MultiLang.ml.ml_string(3, "OK");
            btnRequestFaxPrice.Text = MultiLang.ml.ml_string(65, "Preis aktualisieren");
            gbPages.Text = MultiLang.ml.ml_string(56, "Seiten");
            groupBox4.Text = MultiLang.ml.ml_string(4, "Zoom");
            lblFreePrintsCount.Text = MultiLang.ml.ml_string(82, "Kostenfreie Seiten:");
            lblPageCount.Text = MultiLang.ml.ml_string(21, "Seitenanzahl:");
            lblPriceComplete.Text = MultiLang.ml.ml_string(22, "Gesamtpreis:");
            lblPricePerPageOrMinute.Text = MultiLang.ml.ml_string(23, "Preis pro Seite:");
            lblPrintCount.Text = MultiLang.ml.ml_string(26, "Anzahl Ausdrucke:");
            lblPrintType.Text = MultiLang.ml.ml_string(17, "Ausdruck:");
            rbFax.Text = MultiLang.ml.ml_string(66, "Faxnummer:");
            rbPrinter.Text = MultiLang.ml.ml_string(20, "Drucker:");
            rdPrintAllPages.Text = MultiLang.ml.ml_string(28, "Alles");
            rdPrintBlackWhite.Text = MultiLang.ml.ml_string(19, "Schwarz/Weiss");
            rdPrintColor.Text = MultiLang.ml.ml_string(18, "Farbe");
            rdPrintOnlyPage.Text = MultiLang.ml.ml_string(27, "Seite:");
        }

        public override byte[] GetPageData(int FromPage, int ToPage)
        {
            // Returns no data.
            return null;
        }

        /// <summary>
        /// The chosen pages (V2010: the print server's images, else the chosen EMF/JPG files) as a temporary XPS
        /// file for the fax; SendFaxRequest deletes it.
        /// </summary>
        public override string GetXPSPathToPrint(int FromPage, int ToPage)
        {
            try
            {
                List<Image> pages = new List<Image>();
                // V2010 takes the inclusive 0-based range FromPage..ToPage from PreviewImages.
                // Otherwise every file in CLFileTransfer.EmfPathList is used and the range is
                // ignored.
                if (CLPrinterPreview.ProtocolVersion == CLPrinterPreview.ProtocolVersionEnum.V2010)
                    for (int i = FromPage; i <= ToPage; i++) pages.Add(CLPrinterPreview.PreviewImages[i]);
                else
                    foreach (object page in CLFileTransfer.EmfPathList) pages.Add(Image.FromFile(page.ToString()));

                System.Windows.Documents.FixedDocument doc = new System.Windows.Documents.FixedDocument();
                foreach (Image img in pages)
                {
                    // Each page is converted to a PNG in memory and placed as a WPF image on its
                    // own fixed page.
                    MemoryStream png = new MemoryStream();
                    using (Bitmap bmp = new Bitmap(img))
                        bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                    png.Position = 0;
                    System.Windows.Documents.FixedPage fixedPage = new System.Windows.Documents.FixedPage();
                    // WPF sizes are in 1/96 inch, so the page size is pixels × 96 / dpi; for
                    // example, 2480 px at 300 dpi gives 793.6.
                    fixedPage.Width = img.Width * 96.0 / img.HorizontalResolution;
                    fixedPage.Height = img.Height * 96.0 / img.VerticalResolution;
                    System.Windows.Controls.Image content = new System.Windows.Controls.Image();
                    content.Source = System.Windows.Media.Imaging.BitmapFrame.Create(png);
                    content.Width = fixedPage.Width;
                    content.Height = fixedPage.Height;
                    fixedPage.Children.Add(content);
                    System.Windows.Documents.PageContent pageContent = new System.Windows.Documents.PageContent();
                    ((System.Windows.Markup.IAddChild)pageContent).AddChild(fixedPage);
                    doc.Pages.Add(pageContent);
                    // Only images loaded from files here are disposed; V2010 images stay in
                    // PreviewImages.
                    if (CLPrinterPreview.ProtocolVersion != CLPrinterPreview.ProtocolVersionEnum.V2010)
                        img.Dispose(); // frees the page file
                }

                // A new GUID gives each XPS file a unique name in the temp folder.
                string filePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xps");
                System.Windows.Xps.Packaging.XpsDocument xps = new System.Windows.Xps.Packaging.XpsDocument(filePath, FileAccess.ReadWrite);
                System.Windows.Xps.Packaging.XpsDocument.CreateXpsDocumentWriter(xps).Write(doc);
                xps.Close();
                return filePath;
            }
            catch (Exception ex)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "GetXPSPathToPrint", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
            }
            // Returns null after a logged failure.
            return null;
        }
	}

}
