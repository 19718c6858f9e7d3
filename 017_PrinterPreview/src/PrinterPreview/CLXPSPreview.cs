/*
 * Shows an XPS document in a hosted WPF preview and lets the user pick a printer, a page range,
 * the number of copies, colour or black/white, and duplex. It works out the price from the
 * selected printer's price data, and then hands the print job to the static CLPrinterPreview
 * fields before asking CLPrinterPreview.CheckCredit to proceed. Loading runs once per process in a
 * fixed order: LoadPreviewData calls LoadPrinterList, then LoadPageList, then
 * FinishLoadPreviewData. Page-range edits feed CalculatePageSelection, which writes the page count
 * that SetPagePrice and GetPrintPrice price. Two flags stop these event handlers from re-entering
 * each other, and the public overrides switch to the UI thread with Invoke before they touch any
 * control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BaseFunctions.ConvertFunctions;
using BaseFunctions.RegistryFunctions;
using ICService.DataTransferClasses;
using LocalDB;
using LocalDB.SQLExtensions;
using Logwriter;
using MLRuntime;
using MultiLang;
using System.Globalization;

namespace PrinterPreview
{
    // inside the namespace: the skin's global ICResources would conflict with the alias at file level (CS0576)
    using ICResources = ClientResources.GlobalFunctions;
    /// <summary>
    /// Summary description for CLXPSPreview
    /// </summary>
    public class CLXPSPreview : CLBasePreviewDialog
    {
        /// <summary>
        /// Static, so it is shared by every instance in the process. Once it is true,
        /// LoadPreviewData does nothing for later instances. cboPrinter_SelectedIndexChanged also
        /// checks it and only reprices a printer change after loading has finished.
        /// </summary>
        public static bool s_IsLoaded = false;
        /// <summary>
        /// Set while SetPagePrice runs. SetPagePrice changes the colour and black checkboxes, and
        /// this flag makes their CheckedChanged handlers return before they call SetPagePrice
        /// again.
        /// </summary>
        bool m_NoCheckPriceChangeEvent = false;
        /// <summary>
        /// Re-entrancy guard for CalculatePageSelection. That method rewrites txtPrintPageFrom and
        /// txtPrintPageTo, and their TextChanged events would otherwise call it again.
        /// </summary>
        bool m_NoCalculatePageSelection = false;
        /// <summary>
        /// Print server of the PrinterCBOItem last selected in cboPrinter, returned by
        /// GetPrintServerNameForSelectedPrinter. It keeps its old value if the selection is not a
        /// PrinterCBOItem.
        /// </summary>
        string m_SelectedPrintersPrintServer = null;
        /// <summary>
        /// Only SetStateText takes this lock. Other writes to lblStatus in this form do not.
        /// </summary>
        object lockState = new Object();
        /// <summary>
        /// Price lookups index this list with cboPrinter.Text. They therefore find a printer only
        /// when its key equals the text the combo shows for it.
        /// </summary>
        SortedList<string, PrinterCalculationStruct> m_PrinterList = new SortedList<string, PrinterCalculationStruct>();
        /// <summary>
        /// Page source for GetPagesToPrintCount under any protocol other than V2010.
        /// </summary>
        ArrayList m_PageList = new ArrayList();
        /// <summary>
        /// Set by EnableTwoButtonMode. When it is true, btnOK always prints in colour, btnOKSW
        /// always prints black/white, and both buttons show their own total.
        /// </summary>
        bool m_TwoButtonMode = false;
        #region generated code

        /// <summary>
        /// Container for designer components, disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox gbPages;
        private System.Windows.Forms.AdvancedTextBox txtPrintPageTo;
        private System.Windows.Forms.AdvancedTextBox txtPrintPageFrom;
        private System.Windows.Forms.Label lbPageTo;
        private System.Windows.Forms.RadioButton rdPrintOnlyPage;
        private System.Windows.Forms.RadioButton rdPrintAllPages;
        private System.Windows.Forms.Panel panelMiddleLeft;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.GroupBox gbPrice;
        private System.Windows.Forms.Label lblPageCount;
        private System.Windows.Forms.TextBox txtPages;
        private System.Windows.Forms.Label lblPriceComplete;
        private System.Windows.Forms.TextBox txtPricePrint;
        private System.Windows.Forms.Label lblFreePrintsCount;
        private System.Windows.Forms.Label lblPricePerPageOrMinute;
        private System.Windows.Forms.TextBox txtFreePrintsCount;
        private System.Windows.Forms.TextBox txtPricePage;
        private System.Windows.Forms.Panel panelMiddle;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private PrintPreview.WPFUserControl wpfUserControl1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblDuplex;
        private System.Windows.Forms.Panel panelPrintOptions;
        private System.Windows.Forms.GroupBox gbPrintOptions;
        private System.Windows.Forms.NumericUpDown nExemplar;
        private System.Windows.Forms.Label lblPrintCount;
        private System.Windows.Forms.RadioButton rbDuplexNo;
        private System.Windows.Forms.RadioButton rbDuplexYes;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cboPrinter;
        private System.Windows.Forms.Panel panelPrintType;
        private System.Windows.Forms.CheckBox chkColor;
        private System.Windows.Forms.CheckBox chkBlack;
        private System.Windows.Forms.Panel panelTopMargin;
        private System.Windows.Forms.Panel panelLeftMargin;
        private System.Windows.Forms.Panel panelRightMargin;
        private System.Windows.Forms.Panel panelBottomMargin;
        private System.Windows.Forms.Panel panelPrice;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label lblPreviewPageCount;
        private System.Windows.Forms.ComboBox cboCurrentPage;
        private System.Windows.Forms.Button btnPageUp;
        private System.Windows.Forms.Button btnPageDown;
        private System.Windows.Forms.Label lblPreviewPage;
        private System.Windows.Forms.GroupBox gbPrintStyle;
        private Button btnOKSW;

        /// <summary>
        /// When disposing is true, the designer components are released before the base form. A
        /// null components is skipped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout and event wiring. chkColor and chkBlack have AutoCheck off, so a click
        /// never toggles them; their Click and CheckedChanged handlers make them act as a radio
        /// pair. The page boxes accept only digits, and nExemplar is limited to 1..999 copies.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CLXPSPreview));
            gbPages = new System.Windows.Forms.GroupBox();
            txtPrintPageTo = new System.Windows.Forms.AdvancedTextBox();
            txtPrintPageFrom = new System.Windows.Forms.AdvancedTextBox();
            lbPageTo = new System.Windows.Forms.Label();
            rdPrintOnlyPage = new System.Windows.Forms.RadioButton();
            rdPrintAllPages = new System.Windows.Forms.RadioButton();
            panelMiddleLeft = new System.Windows.Forms.Panel();
            gbPrice = new System.Windows.Forms.GroupBox();
            lblPageCount = new System.Windows.Forms.Label();
            txtPages = new System.Windows.Forms.TextBox();
            lblPriceComplete = new System.Windows.Forms.Label();
            txtPricePrint = new System.Windows.Forms.TextBox();
            lblFreePrintsCount = new System.Windows.Forms.Label();
            lblPricePerPageOrMinute = new System.Windows.Forms.Label();
            txtFreePrintsCount = new System.Windows.Forms.TextBox();
            txtPricePage = new System.Windows.Forms.TextBox();
            gbPrintStyle = new System.Windows.Forms.GroupBox();
            nExemplar = new System.Windows.Forms.NumericUpDown();
            panelPrintType = new System.Windows.Forms.Panel();
            chkColor = new System.Windows.Forms.CheckBox();
            chkBlack = new System.Windows.Forms.CheckBox();
            lblPrintCount = new System.Windows.Forms.Label();
            lblDuplex = new System.Windows.Forms.Label();
            rbDuplexNo = new System.Windows.Forms.RadioButton();
            rbDuplexYes = new System.Windows.Forms.RadioButton();
            btnOK = new System.Windows.Forms.Button();
            panelMiddle = new System.Windows.Forms.Panel();
            elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            wpfUserControl1 = new PrintPreview.WPFUserControl();
            panel1 = new System.Windows.Forms.Panel();
            lblPreviewPage = new System.Windows.Forms.Label();
            lblPreviewPageCount = new System.Windows.Forms.Label();
            cboCurrentPage = new System.Windows.Forms.ComboBox();
            btnPageUp = new System.Windows.Forms.Button();
            btnPageDown = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            panelPrintOptions = new System.Windows.Forms.Panel();
            gbPrintOptions = new System.Windows.Forms.GroupBox();
            label1 = new System.Windows.Forms.Label();
            cboPrinter = new System.Windows.Forms.ComboBox();
            panelTopMargin = new System.Windows.Forms.Panel();
            panelLeftMargin = new System.Windows.Forms.Panel();
            panelRightMargin = new System.Windows.Forms.Panel();
            panelBottomMargin = new System.Windows.Forms.Panel();
            lblStatus = new System.Windows.Forms.Label();
            panelPrice = new System.Windows.Forms.Panel();
            btnOKSW = new System.Windows.Forms.Button();
            gbPages.SuspendLayout();
            panelMiddleLeft.SuspendLayout();
            gbPrice.SuspendLayout();
            gbPrintStyle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(nExemplar)).BeginInit();
            panelPrintType.SuspendLayout();
            panelMiddle.SuspendLayout();
            panel1.SuspendLayout();
            panelPrintOptions.SuspendLayout();
            gbPrintOptions.SuspendLayout();
            panelBottomMargin.SuspendLayout();
            panelPrice.SuspendLayout();
            SuspendLayout();
            // 
            // gbPages
            // 
            gbPages.Controls.Add(txtPrintPageTo);
            gbPages.Controls.Add(txtPrintPageFrom);
            gbPages.Controls.Add(lbPageTo);
            gbPages.Controls.Add(rdPrintOnlyPage);
            gbPages.Controls.Add(rdPrintAllPages);
            resources.ApplyResources(gbPages, "gbPages");
            gbPages.Name = "gbPages";
            gbPages.TabStop = false;
            // 
            // txtPrintPageTo
            // 
            txtPrintPageTo.AutoEnterToTab = true;
            txtPrintPageTo.CurrencyFormatString = "0.00";
            txtPrintPageTo.InvalidCharacters = null;
            txtPrintPageTo.isCurrencyBox = false;
            txtPrintPageTo.IsNumberBox = false;
            resources.ApplyResources(txtPrintPageTo, "txtPrintPageTo");
            txtPrintPageTo.Name = "txtPrintPageTo";
            txtPrintPageTo.ValidCharacters = "1234567890";
            txtPrintPageTo.TextChanged += txtPrintPageTo_TextChanged;
            // 
            // txtPrintPageFrom
            // 
            txtPrintPageFrom.AutoEnterToTab = true;
            txtPrintPageFrom.CurrencyFormatString = "0.00";
            txtPrintPageFrom.InvalidCharacters = null;
            txtPrintPageFrom.isCurrencyBox = false;
            txtPrintPageFrom.IsNumberBox = false;
            resources.ApplyResources(txtPrintPageFrom, "txtPrintPageFrom");
            txtPrintPageFrom.Name = "txtPrintPageFrom";
            txtPrintPageFrom.ValidCharacters = "1234567890";
            txtPrintPageFrom.TextChanged += txtPrintPageFrom_TextChanged;
            // 
            // lbPageTo
            // 
            resources.ApplyResources(lbPageTo, "lbPageTo");
            lbPageTo.Name = "lbPageTo";
            // 
            // rdPrintOnlyPage
            // 
            resources.ApplyResources(rdPrintOnlyPage, "rdPrintOnlyPage");
            rdPrintOnlyPage.Name = "rdPrintOnlyPage";
            // 
            // rdPrintAllPages
            // 
            resources.ApplyResources(rdPrintAllPages, "rdPrintAllPages");
            rdPrintAllPages.Name = "rdPrintAllPages";
            rdPrintAllPages.CheckedChanged += rdPrintAllPages_CheckedChanged;
            // 
            // panelMiddleLeft
            // 
            panelMiddleLeft.Controls.Add(gbPrice);
            panelMiddleLeft.Controls.Add(gbPrintStyle);
            panelMiddleLeft.Controls.Add(gbPages);
            resources.ApplyResources(panelMiddleLeft, "panelMiddleLeft");
            panelMiddleLeft.Name = "panelMiddleLeft";
            // 
            // gbPrice
            // 
            gbPrice.Controls.Add(lblPageCount);
            gbPrice.Controls.Add(txtPages);
            gbPrice.Controls.Add(lblPriceComplete);
            gbPrice.Controls.Add(txtPricePrint);
            gbPrice.Controls.Add(lblFreePrintsCount);
            gbPrice.Controls.Add(lblPricePerPageOrMinute);
            gbPrice.Controls.Add(txtFreePrintsCount);
            gbPrice.Controls.Add(txtPricePage);
            resources.ApplyResources(gbPrice, "gbPrice");
            gbPrice.Name = "gbPrice";
            gbPrice.TabStop = false;
            // 
            // lblPageCount
            // 
            resources.ApplyResources(lblPageCount, "lblPageCount");
            lblPageCount.Name = "lblPageCount";
            // 
            // txtPages
            // 
            resources.ApplyResources(txtPages, "txtPages");
            txtPages.Name = "txtPages";
            txtPages.ReadOnly = true;
            txtPages.TabStop = false;
            // 
            // lblPriceComplete
            // 
            resources.ApplyResources(lblPriceComplete, "lblPriceComplete");
            lblPriceComplete.Name = "lblPriceComplete";
            // 
            // txtPricePrint
            // 
            txtPricePrint.BackColor = System.Drawing.Color.Yellow;
            resources.ApplyResources(txtPricePrint, "txtPricePrint");
            txtPricePrint.Name = "txtPricePrint";
            txtPricePrint.ReadOnly = true;
            txtPricePrint.TabStop = false;
            // 
            // lblFreePrintsCount
            // 
            resources.ApplyResources(lblFreePrintsCount, "lblFreePrintsCount");
            lblFreePrintsCount.Name = "lblFreePrintsCount";
            // 
            // lblPricePerPageOrMinute
            // 
            resources.ApplyResources(lblPricePerPageOrMinute, "lblPricePerPageOrMinute");
            lblPricePerPageOrMinute.Name = "lblPricePerPageOrMinute";
            // 
            // txtFreePrintsCount
            // 
            resources.ApplyResources(txtFreePrintsCount, "txtFreePrintsCount");
            txtFreePrintsCount.Name = "txtFreePrintsCount";
            txtFreePrintsCount.ReadOnly = true;
            txtFreePrintsCount.TabStop = false;
            // 
            // txtPricePage
            // 
            resources.ApplyResources(txtPricePage, "txtPricePage");
            txtPricePage.Name = "txtPricePage";
            txtPricePage.ReadOnly = true;
            txtPricePage.TabStop = false;
            // 
            // gbPrintStyle
            // 
            gbPrintStyle.Controls.Add(nExemplar);
            gbPrintStyle.Controls.Add(panelPrintType);
            gbPrintStyle.Controls.Add(lblPrintCount);
            gbPrintStyle.Controls.Add(lblDuplex);
            gbPrintStyle.Controls.Add(rbDuplexNo);
            gbPrintStyle.Controls.Add(rbDuplexYes);
            resources.ApplyResources(gbPrintStyle, "gbPrintStyle");
            gbPrintStyle.Name = "gbPrintStyle";
            gbPrintStyle.TabStop = false;
            // 
            // nExemplar
            // 
            resources.ApplyResources(nExemplar, "nExemplar");
            nExemplar.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            nExemplar.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            nExemplar.Name = "nExemplar";
            nExemplar.Value = new decimal(new int[] { 1, 0, 0, 0 });
            nExemplar.ValueChanged += nExemplar_ValueChanged;
            // 
            // panelPrintType
            // 
            panelPrintType.Controls.Add(chkColor);
            panelPrintType.Controls.Add(chkBlack);
            resources.ApplyResources(panelPrintType, "panelPrintType");
            panelPrintType.Name = "panelPrintType";
            // 
            // chkColor
            // 
            resources.ApplyResources(chkColor, "chkColor");
            chkColor.AutoCheck = false;
            chkColor.Name = "chkColor";
            chkColor.UseVisualStyleBackColor = true;
            chkColor.CheckedChanged += chkColor_CheckedChanged;
            chkColor.Click += chkColor_Click;
            // 
            // chkBlack
            // 
            resources.ApplyResources(chkBlack, "chkBlack");
            chkBlack.AutoCheck = false;
            chkBlack.Checked = true;
            chkBlack.CheckState = System.Windows.Forms.CheckState.Checked;
            chkBlack.Name = "chkBlack";
            chkBlack.UseVisualStyleBackColor = true;
            chkBlack.CheckedChanged += chkBlack_CheckedChanged;
            chkBlack.Click += chkBlack_Click;
            // 
            // lblPrintCount
            // 
            resources.ApplyResources(lblPrintCount, "lblPrintCount");
            lblPrintCount.Name = "lblPrintCount";
            // 
            // lblDuplex
            // 
            resources.ApplyResources(lblDuplex, "lblDuplex");
            lblDuplex.Name = "lblDuplex";
            // 
            // rbDuplexNo
            // 
            resources.ApplyResources(rbDuplexNo, "rbDuplexNo");
            rbDuplexNo.Checked = true;
            rbDuplexNo.Name = "rbDuplexNo";
            rbDuplexNo.TabStop = true;
            rbDuplexNo.UseVisualStyleBackColor = true;
            // 
            // rbDuplexYes
            // 
            resources.ApplyResources(rbDuplexYes, "rbDuplexYes");
            rbDuplexYes.Name = "rbDuplexYes";
            rbDuplexYes.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            btnOK.BackColor = System.Drawing.Color.LawnGreen;
            resources.ApplyResources(btnOK, "btnOK");
            btnOK.Name = "btnOK";
            btnOK.UseVisualStyleBackColor = false;
            btnOK.Click += btnOK_Click;
            // 
            // panelMiddle
            // 
            panelMiddle.Controls.Add(elementHost1);
            panelMiddle.Controls.Add(panel1);
            panelMiddle.Controls.Add(panelMiddleLeft);
            resources.ApplyResources(panelMiddle, "panelMiddle");
            panelMiddle.Name = "panelMiddle";
            // 
            // elementHost1
            // 
            resources.ApplyResources(elementHost1, "elementHost1");
            elementHost1.Name = "elementHost1";
            elementHost1.Child = wpfUserControl1;
            // 
            // panel1
            // 
            panel1.Controls.Add(lblPreviewPage);
            panel1.Controls.Add(lblPreviewPageCount);
            panel1.Controls.Add(cboCurrentPage);
            panel1.Controls.Add(btnPageUp);
            panel1.Controls.Add(btnPageDown);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // lblPreviewPage
            // 
            resources.ApplyResources(lblPreviewPage, "lblPreviewPage");
            lblPreviewPage.Name = "lblPreviewPage";
            // 
            // lblPreviewPageCount
            // 
            resources.ApplyResources(lblPreviewPageCount, "lblPreviewPageCount");
            lblPreviewPageCount.Name = "lblPreviewPageCount";
            // 
            // cboCurrentPage
            // 
            cboCurrentPage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cboCurrentPage.FormattingEnabled = true;
            resources.ApplyResources(cboCurrentPage, "cboCurrentPage");
            cboCurrentPage.Name = "cboCurrentPage";
            cboCurrentPage.SelectedIndexChanged += cboCurrentPage_SelectedIndexChanged;
            // 
            // btnPageUp
            // 
            resources.ApplyResources(btnPageUp, "btnPageUp");
            btnPageUp.Name = "btnPageUp";
            btnPageUp.UseVisualStyleBackColor = true;
            btnPageUp.Click += btnPageUp_Click;
            // 
            // btnPageDown
            // 
            resources.ApplyResources(btnPageDown, "btnPageDown");
            btnPageDown.Name = "btnPageDown";
            btnPageDown.UseVisualStyleBackColor = true;
            btnPageDown.Click += btnPageDown_Click;
            // 
            // btnCancel
            // 
            btnCancel.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = false;
            btnCancel.Click += btnCancel_Click;
            // 
            // panelPrintOptions
            // 
            panelPrintOptions.Controls.Add(gbPrintOptions);
            resources.ApplyResources(panelPrintOptions, "panelPrintOptions");
            panelPrintOptions.Name = "panelPrintOptions";
            // 
            // gbPrintOptions
            // 
            gbPrintOptions.Controls.Add(label1);
            gbPrintOptions.Controls.Add(cboPrinter);
            resources.ApplyResources(gbPrintOptions, "gbPrintOptions");
            gbPrintOptions.Name = "gbPrintOptions";
            gbPrintOptions.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // cboPrinter
            // 
            cboPrinter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(cboPrinter, "cboPrinter");
            cboPrinter.Name = "cboPrinter";
            cboPrinter.Sorted = true;
            cboPrinter.SelectedIndexChanged += cboPrinter_SelectedIndexChanged;
            // 
            // panelTopMargin
            // 
            resources.ApplyResources(panelTopMargin, "panelTopMargin");
            panelTopMargin.Name = "panelTopMargin";
            // 
            // panelLeftMargin
            // 
            resources.ApplyResources(panelLeftMargin, "panelLeftMargin");
            panelLeftMargin.Name = "panelLeftMargin";
            // 
            // panelRightMargin
            // 
            resources.ApplyResources(panelRightMargin, "panelRightMargin");
            panelRightMargin.Name = "panelRightMargin";
            // 
            // panelBottomMargin
            // 
            panelBottomMargin.Controls.Add(btnCancel);
            panelBottomMargin.Controls.Add(lblStatus);
            resources.ApplyResources(panelBottomMargin, "panelBottomMargin");
            panelBottomMargin.Name = "panelBottomMargin";
            // 
            // lblStatus
            // 
            resources.ApplyResources(lblStatus, "lblStatus");
            lblStatus.Name = "lblStatus";
            // 
            // panelPrice
            // 
            panelPrice.Controls.Add(btnOKSW);
            panelPrice.Controls.Add(btnOK);
            resources.ApplyResources(panelPrice, "panelPrice");
            panelPrice.Name = "panelPrice";
            // 
            // btnOKSW
            // 
            btnOKSW.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(btnOKSW, "btnOKSW");
            btnOKSW.Name = "btnOKSW";
            btnOKSW.UseVisualStyleBackColor = false;
            btnOKSW.Click += btnOKSW_Click;
            // 
            // CLXPSPreview
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(panelMiddle);
            Controls.Add(panelPrice);
            Controls.Add(panelPrintOptions);
            Controls.Add(panelRightMargin);
            Controls.Add(panelLeftMargin);
            Controls.Add(panelTopMargin);
            Controls.Add(panelBottomMargin);
            Name = "CLXPSPreview";
            FormClosing += CLXPSPreview_FormClosing;
            Load += CLXPSPreview_Load;
            Shown += CLXPSPreview_Shown;
            gbPages.ResumeLayout(false);
            gbPages.PerformLayout();
            panelMiddleLeft.ResumeLayout(false);
            gbPrice.ResumeLayout(false);
            gbPrice.PerformLayout();
            gbPrintStyle.ResumeLayout(false);
            gbPrintStyle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(nExemplar)).EndInit();
            panelPrintType.ResumeLayout(false);
            panelMiddle.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            panelPrintOptions.ResumeLayout(false);
            gbPrintOptions.ResumeLayout(false);
            gbPrintOptions.PerformLayout();
            panelBottomMargin.ResumeLayout(false);
            panelBottomMargin.PerformLayout();
            panelPrice.ResumeLayout(false);
            ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// totalPages only seeds txtPages here. LoadPageList later overwrites it with the real page
        /// count of the loaded XPS document.
        /// </summary>
        public CLXPSPreview(int totalPages)
        {

            Logwriter.CLLogwriter.getInstance().WriteLog("Starting XPS preview", "CLXPSPreview", CLLogwriter.LogFileType.PrintPreviewLog);
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            lblStatus.Text = "";
            this.Text = ml.ml_string(1, "Druckvorschau");
            // The count is clamped into 1..999: 0 becomes 1 and 1500 becomes 999. A negative value
            // passes through unchanged.
            if (totalPages == 0)
            {
                totalPages = 1;
            }
            if (totalPages > 999)
            {
                totalPages = 999;
            }
            this.txtPages.Text = totalPages.ToString();
            // A failure to load the icon is ignored so that the dialog still opens.
            try
            {
                this.Icon = ICResources.GetIcon("print_preview.ico", new Size(32, 32));
            }
            catch { }

            // The designer already checked chkBlack, so this assignment does not raise
            // CheckedChanged.
            this.chkBlack.Checked = true;
            this.TopMost = true;
            this.TopLevel = true;
            // Repeats every 500 ms until it is stopped; timerSetFocus_Tick handles each tick.
            this.timerSetFocus = new System.Windows.Forms.Timer();
            this.timerSetFocus.Tick += new EventHandler(timerSetFocus_Tick);
            this.timerSetFocus.Interval = 500;
            this.timerSetFocus.Start();
            // Bolds the black/white checkbox to match its initial checked state.
            SetColorModeFontStyle();

            // The static event keeps this form reachable until CLXPSPreview_Disposed removes the
            // same method again. Delegate equality by method and target lets that removal work
            // with a new delegate instance.
            MLRuntime.MLRuntime.LanguageChanged += new MLRuntime.MLRuntime.LanguageChangedDelegate(ml_UpdateControls);
            this.Disposed += new EventHandler(CLXPSPreview_Disposed);
        }

        /// <summary>
        /// This dialog always reports printer output, never fax.
        /// </summary>
        public override CLBasePreviewDialog.PrintTypeEnum GetSelectedPrintType()
        {
            return PrintTypeEnum.Printer;
        }

        /// <summary>
        /// The order matters. The printer list must be filled and a default chosen before the page
        /// list loads. That is because setting the page boxes triggers CalculatePageSelection and,
        /// through it, SetPagePrice, which returns early while no printer is selected. Any
        /// exception is logged. In that case s_IsLoaded stays false and the form is not re-enabled
        /// here.
        /// </summary>
        public override void LoadPreviewData()
        {
            try
            {
                Logwriter.CLLogwriter.getInstance().WriteLog("Loading Preview Data", "CLXPSPreview", CLLogwriter.LogFileType.PrintPreviewLog);
                if (!s_IsLoaded)
                {

                    LoadPrinterList();

                    LoadPageList();

                    // If no default printer was matched, the first entry is used. Because
                    // cboPrinter is sorted, that is the alphabetically first name. Setting the
                    // index records the print server, but it does not reprice yet, because
                    // s_IsLoaded is still false.
                    if (cboPrinter.Items.Count > 0 && cboPrinter.SelectedIndex == -1)
                    {
                        cboPrinter.SelectedIndex = 0;
                    }

                    // Both radio buttons start unchecked, so this raises
                    // rdPrintAllPages_CheckedChanged. That disables the range boxes, sets txtPages
                    // to pages × copies, and prices the job with SetPagePrice(false).
                    rdPrintAllPages.Checked = true;

                    // Enables or disables the print buttons and sets the status text from the
                    // loaded data.
                    FinishLoadPreviewData();

                    this.Enabled = true;
                    // From here on, printer changes in the combo trigger repricing.
                    s_IsLoaded = true;

                    // Colorpref setzen wenn verfügbar
                    if (!string.IsNullOrEmpty(cboPrinter.Text) && m_PrinterList.ContainsKey(cboPrinter.Text))
                    {
                        // The ContainsKey check above keeps this indexer from throwing. The
                        // earlier pricing during load passed false for the standard print type, so
                        // a printer's colour default is applied here instead.
                        PrinterCalculationStruct selectedPrinter = m_PrinterList[cboPrinter.Text];
                        if (this.chkColor.Enabled && selectedPrinter != null && selectedPrinter.ColorDefault)
                        {
                            chkColor.Checked = true;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "LoadPreviewData", CLLogwriter.LogFileType.PrintPreviewLog);
            }

        }

        /// <summary>
        /// Fills cboPrinter from the preview data. When a printer file list exists, only printers
        /// named in it are added; otherwise every printer is added. The default comes from the
        /// file's standard printer name if one is given, or else from the IsDefaultPrinter flag.
        /// When several printers match, the last one in key order wins, because each match
        /// overwrites the previous one. Exceptions are logged and can leave the combo partly
        /// filled.
        /// </summary>
        private void LoadPrinterList()
        {
            try
            {
                m_PrinterList = ConvertPrinterPreviewDataPrinterListToSortedList(CLPrinterPreview.PrinterPreviewData.PrinterList);

                string defaultPrinterName = null;
                string defaultPrintServerName = null;

                // Must run before the loop, because it provides m_PrintersFromDatFile and
                // m_StandardPrinterNameFromDatFile.
                this.LoadPrinterListFromDatFile();

                if (m_PrinterList != null)
                {
                    foreach (KeyValuePair<string, PrinterCalculationStruct> kvp in m_PrinterList)
                    {
                        if (m_PrintersFromDatFile == null)
                        {
                            cboPrinter.Items.Add(new PrinterCBOItem(kvp.Value.PrinterName, kvp.Value.PrintServerName));

                            if (kvp.Value.IsDefaultPrinter)
                            {
                                defaultPrinterName = kvp.Value.PrinterName;
                                defaultPrintServerName = kvp.Value.PrintServerName;
                            }
                        }
                        else
                        {
                            // The candidate is lowercased, so this matches keys stored in lower
                            // case. A printer matches by its name alone or as "name - server". For
                            // example, printer Laser1 on server SRV is accepted for the key
                            // "laser1 - srv". Because && binds tighter than ||, the server form is
                            // only tried when PrintServerName is not null.
                            if (m_PrintersFromDatFile.ContainsKey(kvp.Value.PrinterName.ToLower()) || kvp.Value.PrintServerName != null && m_PrintersFromDatFile.ContainsKey(kvp.Value.PrinterName.ToLower() + " - " + kvp.Value.PrintServerName.ToLower()))
                            {
                                cboPrinter.Items.Add(new PrinterCBOItem(kvp.Value.PrinterName, kvp.Value.PrintServerName));

                                if (m_StandardPrinterNameFromDatFile == null)
                                {
                                    if (kvp.Value.IsDefaultPrinter)
                                    {
                                        defaultPrinterName = kvp.Value.PrinterName;
                                        defaultPrintServerName = kvp.Value.PrintServerName;
                                    }
                                }
                                else
                                {
                                    // Same comparison as above, but against the file's standard
                                    // printer name, and case-insensitive on both sides.
                                    if (kvp.Value.PrinterName.ToLower() == m_StandardPrinterNameFromDatFile.ToLower() || kvp.Value.PrintServerName != null &&
                                        kvp.Value.PrinterName.ToLower() + " - " + kvp.Value.PrintServerName.ToLower() == m_StandardPrinterNameFromDatFile.ToLower())
                                    {
                                        defaultPrinterName = kvp.Value.PrinterName;
                                        defaultPrintServerName = kvp.Value.PrintServerName;
                                    }
                                }
                            }
                        }
                    }
                    // With no default found, LoadPreviewData falls back to index 0.
                    if (cboPrinter.Items.Count > 0 && defaultPrinterName != null)
                    {
                        SelectPrinter(defaultPrinterName, defaultPrintServerName);
                    }
                }
            }
            catch (Exception ex)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "loadPrinterList", CLLogwriter.LogFileType.PrintPreviewLog);
            }

        }

        /// <summary>
        /// Selects the first item whose name and server both match exactly and case-sensitively. A
        /// null server matches only a null server.
        /// </summary>
        private void SelectPrinter(string selectedPrinterName, string selectedPrinterPrintServerName)
        {
            for (int i = 0; i < cboPrinter.Items.Count; i++)
            {
                if (cboPrinter.Items[i] is PrinterCBOItem && (cboPrinter.Items[i] as PrinterCBOItem).PrinterName == selectedPrinterName && (cboPrinter.Items[i] as PrinterCBOItem).PrintServerName == selectedPrinterPrintServerName)
                {
                    cboPrinter.SelectedIndex = i;
                    return;
                }
            }
            // Fallback when no item matches: the name is assigned as the combo text, and any
            // exception is ignored.
            try
            {
                cboPrinter.Text = selectedPrinterName;
            }
            catch { }
        }


        public override void SetStateText(string msg)
        {
            lock (lockState)
            {
                lblStatus.Text = msg;
            }
        }

        /// <summary>
        /// Invoke re-runs this method synchronously on the UI thread. Both print buttons are always
        /// set to the same state.
        /// </summary>
        public override void EnableOkButton(bool enable)
        {
            if (this.InvokeRequired)
            {
                EnableOKButtonDelegate del = new EnableOKButtonDelegate(this.EnableOkButton);
                this.Invoke(del, enable);
                return;
            }

            btnOK.Enabled = enable;
            btnOKSW.Enabled = enable;
        }

        /// <summary>
        /// In per-minute mode the price argument is shown as the rate and the total box is cleared.
        /// In per-page mode pricePerPage is shown as the rate and price as the total. Both are
        /// formatted with "0.00" in the current culture, so 1.5 shows as 1.50. The mode is kept in
        /// m_FaxPriceType.
        /// </summary>
        public override void SetFaxPrice(decimal price, decimal pricePerPage, bool isPricePerMinute)
        {
            if (this.InvokeRequired)
            {
                SetFaxPriceDelegate del = new SetFaxPriceDelegate(this.SetFaxPrice);
                this.Invoke(del, price, pricePerPage, isPricePerMinute);
                return;
            }

            if (isPricePerMinute)
            {
                lblPricePerPageOrMinute.Text = ml.ml_string(68, "Preis pro Minute:");
                txtPricePage.Text = price.ToString("0.00");
                txtPricePrint.Text = "";
                m_FaxPriceType = FaxPriceTypeEnum.PerMinute;
            }
            else
            {
                lblPricePerPageOrMinute.Text = ml.ml_string(23, "Preis pro Seite:");
                txtPricePage.Text = pricePerPage.ToString("0.00");
                txtPricePrint.Text = price.ToString("0.00");
                m_FaxPriceType = FaxPriceTypeEnum.PerPage;
            }
        }


        /// <summary>
        /// Acts only for the V2010 protocol. It loads the XPS file into the viewer and lists pages
        /// 1..N in cboCurrentPage; selecting index 0 shows page 1 through
        /// cboCurrentPage_SelectedIndexChanged. Load errors are logged and leave the page controls
        /// unchanged.
        /// </summary>
        public override void LoadPageList()
        {
            if (this.InvokeRequired)
            {
                NoArgumentsDelegate del = new NoArgumentsDelegate(LoadPageList);
                this.Invoke((System.Delegate)del);
                return;
            }

            if (CLPrinterPreview.ProtocolVersion == CLPrinterPreview.ProtocolVersionEnum.V2010)
            {
                try
                {
                    this.wpfUserControl1.LoadXPS(CLPrinterPreview.PrinterPreviewData.EMFfolderUrl);
                    cboCurrentPage.Items.Clear();
                    for (int i = 0; i < wpfUserControl1.GetPageCount(); i++)
                    {
                        this.cboCurrentPage.Items.Add(i + 1);
                    }
                    if (this.wpfUserControl1.GetPageCount() > 0)
                    {
                        this.cboCurrentPage.SelectedIndex = 0;
                    }

                    // For 5 pages this produces "von 5".
                    lblPreviewPageCount.Text = "von [x]".Replace("[x]", this.wpfUserControl1.GetPageCount().ToString());
                    this.txtPages.Text = this.wpfUserControl1.GetPageCount().ToString();
                    // Each of these assignments raises TextChanged and runs
                    // CalculatePageSelection. As a result, txtPages is recomputed as the selected
                    // range × copies when all pages are not chosen.
                    this.txtPrintPageFrom.Text = "1";
                    this.txtPrintPageTo.Text = this.wpfUserControl1.GetPageCount().ToString();

                }
                catch (Exception ex)
                {
                    Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "PreviewFRM.LoadPageList(V2010)", CLLogwriter.LogFileType.PrintPreviewLog);
                }
            }
        }

        /// <summary>
        /// Delegate used to marshal ClearDocumentUsings and DeleteTempFiles onto the UI thread.
        /// </summary>
        private delegate void DeleteDlg();


        #region "Überschreibungs- und Frame-Methoden (public)"

        /// <summary>
        /// Runs on the UI thread. First it sets the cursor and the print buttons from the page
        /// count. Then it applies a stricter check that can disable the buttons again and replace
        /// the status with the missing-data message.
        /// </summary>
        public override void FinishLoadPreviewData()
        {
            if (this.InvokeRequired)
            {
                NoArgumentsDelegate del = new NoArgumentsDelegate(FinishLoadPreviewData);
                this.Invoke((System.Delegate)del);
                return;
            }
            if (wpfUserControl1.GetPageCount() == 0)
            {
                wpfUserControl1.Cursor = System.Windows.Input.Cursors.Arrow;
                btnOK.Enabled = false;
                btnOKSW.Enabled = false;
            }
            else
            {
                wpfUserControl1.Cursor = System.Windows.Input.Cursors.Hand;
                btnOK.Enabled = true;
                btnOKSW.Enabled = true;
            }

            // The buttons are blocked when no print-server IP is available, when there are no
            // printers and fax is not allowed, or when the document has no pages.
            if (!CLPrinterPreview.PrinterPreviewData.PrintServerIPsAvailable() || ((m_PrinterList == null || m_PrinterList.Count == 0) && !CLPrinterPreview.IsFaxAllowed) || wpfUserControl1.GetPageCount() == 0)
            {
                btnOK.Enabled = false;
                btnOKSW.Enabled = false;
                lblStatus.Text = ml.ml_string(53, "Fehlende Daten - Kein Ausdruck möglich");

                int printerListCount = 0;
                int pageListCount = 0;
                if (m_PrinterList != null)
                {
                    printerListCount = m_PrinterList.Count;
                }
                // The logged page count comes from CLPrinterPreview.PreviewImages, not from the
                // WPF viewer, so it can differ from the page count checked above.
                if (CLPrinterPreview.PreviewImages != null)
                {
                    pageListCount = CLPrinterPreview.PreviewImages.Length;
                }

                Logwriter.CLLogwriter.getInstance().WriteLog("Fehlende Daten (IP=" + CLPrinterPreview.PrinterPreviewData.GetPrintServerIPStringForLog() + "; PrinterListCount=" + printerListCount.ToString() + "; PageListCount=" + pageListCount.ToString(), "PreviewFRM.FinishLoadPreviewData", CLLogwriter.LogFileType.PrintPreviewLog);
            }
            else
            {
                lblStatus.Text = ml.ml_string(54, "Bereit zum Ausdrucken");
            }
        }

        #endregion

        #region "Eigene Methoden (private)"
        /// <summary>
        /// A change after loading reprices with setStandardPrintType true, so switching printers
        /// applies the new printer's colour default.
        /// </summary>
        private void cboPrinter_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (s_IsLoaded)
            {
                SetPagePrice(true);
            }
            if (cboPrinter.SelectedItem is PrinterCBOItem)
            {
                m_SelectedPrintersPrintServer = (cboPrinter.SelectedItem as PrinterCBOItem).PrintServerName;
            }
        }


        /// <summary>
        /// Page count comes from txtPages, which already includes copies. Free lock-screen pages
        /// are subtracted first. Then a price of -1 marks a mode the printer does not offer, which
        /// enables or forces the colour and black checkboxes. The rate is the flat page price, or
        /// the price of the first block whose From..To range contains the page count. The total is
        /// count × rate. For blocks 1–10 at 0.20 and 11–100 at 0.15, 12 pages give a rate of 0.15
        /// and a total of 1.80. A count outside every block leaves the rate at 0.
        /// </summary>
        private void SetPagePrice(bool setStandardPrintType)
        {
            // With nothing selected there is no printer to price.
            if (cboPrinter.SelectedIndex == -1)
                //Keiner ist ausgewählt
                return;
            // Suppresses repricing from the checkbox changes made below. It is cleared on the
            // early return and at the end, because the catch always falls through to the final
            // reset.
            m_NoCheckPriceChangeEvent = true;

            decimal pageCount = 0;
            decimal tmpPrice = 0;

            try
            {

                if (txtPages.Text.Trim() != "")
                    pageCount = CLConvertFunctions.ConvertStringToDecimal(txtPages.Text);

                if (cboPrinter.Items.Count > 0)
                {
                    // Looked up by the combo text. A missing key throws KeyNotFoundException,
                    // which the catch logs.
                    PrinterCalculationStruct selectedPrinter = m_PrinterList[cboPrinter.Text];

                    if (selectedPrinter == null)
                    {
                        m_NoCheckPriceChangeEvent = false;
                        return;
                    }

                    // Freedruck am Sperrscreen prüfen
                    if (selectedPrinter.FreePrintingOnLockScreen && CLPrinterPreview.IsClientLocked)
                    {
                        lblFreePrintsCount.Visible = true;
                        txtFreePrintsCount.Visible = true;

                        // Moves the total row down to make room for the free-pages row; the else
                        // branch moves it back.
                        lblPriceComplete.Location = new Point(7, 95);
                        txtPricePrint.Location = new Point(128, 92);

                        txtFreePrintsCount.Text = selectedPrinter.FreePrintingOnLockScreenPageCount.ToString();
                        // With 12 pages and 5 free, 7 pages are charged. With 3 pages and 5 free,
                        // the count becomes -2 and is raised to 0.
                        pageCount = pageCount - selectedPrinter.FreePrintingOnLockScreenPageCount;

                        if (pageCount < 0)
                        {
                            pageCount = 0;
                        }
                    }
                    else
                    {
                        lblFreePrintsCount.Visible = false;
                        txtFreePrintsCount.Visible = false;

                        lblPriceComplete.Location = new Point(7, 69);
                        txtPricePrint.Location = new Point(128, 64);
                    }

                    // Without blocks, the flat prices decide availability. If colour is not
                    // offered, black is forced. If black is not offered and colour is, colour is
                    // forced. These Checked changes run the checkbox handlers, which return early
                    // because the guard is set.
                    if (selectedPrinter.BlockPriceList == null || selectedPrinter.BlockPriceList.Count == 0)
                    {
                        if (selectedPrinter.PagePriceColor != -1)
                        {
                            chkColor.Enabled = true;
                        }
                        else
                        {
                            chkColor.Enabled = false;
                            chkBlack.Checked = true;
                        }

                        if (selectedPrinter.PagePrice != -1)
                        {
                            chkBlack.Enabled = true;
                        }
                        else
                        {
                            chkBlack.Enabled = false;
                            if (chkColor.Enabled)
                                chkColor.Checked = true;
                        }
                    }
                    else
                    {
                        // Only the first block decides which modes are available; later blocks are
                        // used only for their rates.
                        PrinterBlockPriceListStruct firstBlockConfig = selectedPrinter.BlockPriceList[0];
                        if (firstBlockConfig.PriceColor != -1)
                        {
                            chkColor.Enabled = true;
                        }
                        else
                        {
                            chkColor.Enabled = false;
                            chkBlack.Checked = true;
                        }
                        if (firstBlockConfig.Price != -1)
                        {
                            chkBlack.Enabled = true;
                        }
                        else
                        {
                            chkBlack.Enabled = false;
                            if (chkColor.Enabled)
                                chkColor.Checked = true;
                        }

                    }
                    //Preisstufen prüfen
                    if (chkBlack.Checked && chkBlack.Enabled)
                    {
                        // The black rate applies only when black is both checked and enabled;
                        // every other case uses the colour rate.
                        if (selectedPrinter.BlockPriceList == null || selectedPrinter.BlockPriceList.Count == 0)
                        {
                            tmpPrice = m_PrinterList[cboPrinter.Text].PagePrice;
                        }
                        else
                        {
                            // Bounds are inclusive, and the first matching block wins, so block
                            // order matters when ranges overlap.
                            foreach (PrinterBlockPriceListStruct tmpStruct in selectedPrinter.BlockPriceList)
                            {
                                if (pageCount >= tmpStruct.From && pageCount <= tmpStruct.To)
                                {
                                    tmpPrice = tmpStruct.Price;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (selectedPrinter.BlockPriceList == null || selectedPrinter.BlockPriceList.Count == 0)
                        {
                            tmpPrice = m_PrinterList[cboPrinter.Text].PagePriceColor;
                        }
                        else
                        {
                            foreach (PrinterBlockPriceListStruct tmpStruct in selectedPrinter.BlockPriceList)
                            {
                                if (pageCount >= tmpStruct.From && pageCount <= tmpStruct.To)
                                {
                                    tmpPrice = tmpStruct.PriceColor;
                                    break;
                                }
                            }
                        }
                    }

                    // Always shows a value here, even 0.00 when no block matched.
                    txtPricePage.Text = tmpPrice.ToString("0.00");

                    if (selectedPrinter.DuplexPossible)
                    {
                        rbDuplexNo.Enabled = true;
                        rbDuplexYes.Enabled = true;
                        lblDuplex.Enabled = true;
                    }
                    else
                    {
                        // Duplex is reset to No before it is disabled, so a printer without duplex
                        // never keeps a Yes choice from the previous printer.
                        rbDuplexNo.Checked = true;
                        rbDuplexNo.Enabled = false;
                        rbDuplexYes.Enabled = false;
                        lblDuplex.Enabled = false;
                    }

                    //Farbdruck aktivieren, wenn der eingestellte default-Wert Farbe ist
                    if (setStandardPrintType && this.chkColor.Enabled && selectedPrinter.ColorDefault)
                    {
                        // Only applied on a printer change, so the user's own colour choice
                        // survives repricing caused by page or copy changes.
                        chkColor.Checked = true;
                    }
                }

                //Gesamtpreis berechnen
                if (txtPricePage.Text.Trim() != "")
                {
                    // Uses the count after free pages are subtracted: 7 charged pages at 0.15 give
                    // 1.05.
                    txtPricePrint.Text = (pageCount * tmpPrice).ToString("0.00");
                }

                // Each checkbox shows its mode's total, computed separately by GetPrintPrice.
                chkBlack.Text = ml.ml_string(19, "Schwarz/Weiss") + "\r\n" + GetPrintPrice(false).ToString("0.00");
                chkColor.Text = ml.ml_string(18, "Farbe") + "\r\n" + GetPrintPrice(true).ToString("0.00");

                // In two-button mode each button shows its own mode's total. Otherwise btnOK
                // follows the checked mode.
                if (m_TwoButtonMode)
                {
                    btnOK.Text = ml.ml_string(108, "Farbausdruck starten") + "\r\n(" + ml.ml_string(109, "Gesamt:") + " " + GetPrintPrice(true).ToString("0.00") + ")";
                    btnOKSW.Text = ml.ml_string(110, "S/W-Ausdruck starten") + "\r\n(" + ml.ml_string(109, "Gesamt:") + " " + GetPrintPrice(false).ToString("0.00") + ")";
                }
                else
                {
                    if (chkColor.Checked)
                    {
                        btnOK.Text = ml.ml_string(108, "Farbausdruck starten") + "\r\n(" + ml.ml_string(109, "Gesamt:") + " " + GetPrintPrice(true).ToString("0.00") + ")";
                    }
                    else
                    {
                        btnOK.Text = ml.ml_string(110, "S/W-Ausdruck starten") + "\r\n(" + ml.ml_string(109, "Gesamt:") + " " + GetPrintPrice(false).ToString("0.00") + ")";
                    }
                }

            }
            catch (Exception ex)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "setPagePrice", CLLogwriter.LogFileType.PrintPreviewLog);
            }

            m_NoCheckPriceChangeEvent = false;

        }

        /// <summary>
        /// Uses the same rate rules as SetPagePrice but for the mode it is given, without checking
        /// availability, and returns rate × charged pages. If a block list exists and no block
        /// contains the count, it returns 0. An unoffered mode with a rate of -1 gives a negative
        /// total, such as -4 for 4 pages, and StartPrinting aborts on that.
        /// </summary>
        private decimal GetPrintPrice(bool colour)
        {
            PrinterCalculationStruct selectedPrinter = m_PrinterList[cboPrinter.Text];

            decimal pageCount = 0;

            if (txtPages.Text.Trim() != "")
                pageCount = CLConvertFunctions.ConvertStringToDecimal(txtPages.Text);

            // Freedruck am Sperrscreen, wie in SetPagePrice
            if (selectedPrinter.FreePrintingOnLockScreen && CLPrinterPreview.IsClientLocked)
                pageCount = Math.Max(0, pageCount - selectedPrinter.FreePrintingOnLockScreenPageCount);

            if (colour)
            {
                if (selectedPrinter.BlockPriceList == null || selectedPrinter.BlockPriceList.Count == 0)
                {
                    return m_PrinterList[cboPrinter.Text].PagePriceColor * pageCount;
                }
                else
                {
                    foreach (PrinterBlockPriceListStruct tmpStruct in selectedPrinter.BlockPriceList)
                    {
                        if (pageCount >= tmpStruct.From && pageCount <= tmpStruct.To)
                        {
                            return tmpStruct.PriceColor * pageCount;
                        }
                    }
                }
            }
            else
            {
                if (selectedPrinter.BlockPriceList == null || selectedPrinter.BlockPriceList.Count == 0)
                {
                    return m_PrinterList[cboPrinter.Text].PagePrice * pageCount;
                }
                else
                {
                    foreach (PrinterBlockPriceListStruct tmpStruct in selectedPrinter.BlockPriceList)
                    {
                        if (pageCount >= tmpStruct.From && pageCount <= tmpStruct.To)
                        {
                            return tmpStruct.Price * pageCount;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Recomputes txtPages from the page choice × copies, clamping the range to the document.
        /// With 10 pages, From 0 and To 15 become 1 and 10. From 8 and To 3 becomes 3..3. If either
        /// range box is empty in range mode, nothing changes. The guard blocks the TextChanged
        /// calls caused by its own rewrites.
        /// </summary>
        private void CalculatePageSelection()
        {
            if (m_NoCalculatePageSelection)
            {
                return;
            }

            int maxPages = wpfUserControl1.GetPageCount();

            m_NoCalculatePageSelection = true;

            // The calculation runs when all pages are chosen, or when both range boxes hold text.
            if ((!(txtPrintPageFrom.Text.Trim() == "") && !(txtPrintPageTo.Text.Trim() == "")) || rdPrintAllPages.Checked)
            {
                try
                {
                    if (rdPrintAllPages.Checked)
                    {
                        // With 4 pages and 3 copies, txtPages becomes 12.
                        txtPages.Text = ((decimal)maxPages * nExemplar.Value).ToString();
                    }
                    else
                    {
                        int pageStart = Convert.ToInt32(txtPrintPageFrom.Text);
                        int pageEnd = Convert.ToInt32(txtPrintPageTo.Text);

                        if (pageEnd > maxPages)
                        {
                            txtPrintPageTo.Text = maxPages.ToString();
                            pageEnd = maxPages;
                        }
                        if (pageStart == 0)
                        {
                            txtPrintPageFrom.Text = "1";
                            pageStart = 1;
                        }
                        else if (pageStart > pageEnd)
                        {
                            txtPrintPageFrom.Text = pageEnd.ToString();
                            pageStart = pageEnd;
                        }
                        // Pages 2..5 with 2 copies give (5 - 2 + 1) × 2 = 8.
                        txtPages.Text = ((decimal)(pageEnd - pageStart + 1) * nExemplar.Value).ToString();
                    }

                    SetPagePrice(false);

                }
                catch (Exception ex)
                {
                    // Hit when a box cannot be parsed, for example a number too large for Int32.
                    // The range resets to 1..max while the guard is still set, so the reset does
                    // not recalculate txtPages.
                    MessageBox.Show(ml.ml_string(55, "Ungültige Eingabe. Der Wert wird zurückgesetzt."), Application.ProductName);
                    txtPrintPageFrom.Text = "1";
                    txtPrintPageTo.Text = maxPages.ToString();
                    Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "calculatePageSelection", CLLogwriter.LogFileType.PrintPreviewLog);
                }
            }

            m_NoCalculatePageSelection = false;
        }

        /// <summary>
        /// Counts pages × copies from the viewer under V2010, and from m_PageList otherwise. An
        /// empty m_PageList gives 0. A range box that cannot be parsed reads as 0. The three range
        /// adjustments form an else-if chain, so only the first one that applies is made.
        /// </summary>
        private int GetPagesToPrintCount()
        {
            int maxPages = 0;

            switch (CLPrinterPreview.ProtocolVersion)
            {
                case CLPrinterPreview.ProtocolVersionEnum.V2010:
                    {
                        maxPages = wpfUserControl1.GetPageCount();
                        break;
                    }
                default:
                    {
                        if (m_PageList == null || m_PageList.Count == 0)
                        {
                            return 0;
                        }
                        else
                        {
                            maxPages = m_PageList.Count;
                        }
                        break;
                    }
            }

            if (rdPrintAllPages.Checked == true)
            {
                return maxPages * (int)nExemplar.Value;
            }

            int iFrom = 0;
            int iTo = 0;

            try
            {
                iFrom = Convert.ToInt32(txtPrintPageFrom.Text);
            }
            catch
            {
            }

            try
            {
                iTo = Convert.ToInt32(txtPrintPageTo.Text);
            }
            catch
            {
            }

            if (iFrom == 0)
            {
                iFrom = 1;
            }
            else if (iFrom > iTo)
            {
                iFrom = iTo;
            }
            else if (iTo > maxPages)
            {
                iTo = maxPages;
            }
            return (iTo - iFrom + 1) * (int)nExemplar.Value;
        }
        #endregion

        /// <summary>
        /// Registers this form as CLPrinterPreview.myPreviewFrm. If neither printing nor faxing is
        /// allowed, it informs the user and closes without the cancel question. If only faxing is
        /// allowed, printer and print-type choices are locked.
        /// </summary>
        private void CLXPSPreview_Load(object sender, EventArgs e)
        {
            CLPrinterPreview.myPreviewFrm = this;

            if (!CLPrinterPreview.IsFaxAllowed && !CLPrinterPreview.IsPrintingAllowed)
            {
                MessageBox.Show(ml.ml_string(71, "Drucken und Faxen wurde im aktuellen Tarif deaktiviert.") + " " + ml.ml_string(72, "Bitte wenden Sie sich an das Personal."), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                // Makes CLXPSPreview_FormClosing skip its confirmation for this close.
                SetDoNotAskForClose(true);

                this.Close();
            }
            else
            {
                if (!CLPrinterPreview.IsPrintingAllowed)
                {
                    panelPrintType.Enabled = false;
                    cboPrinter.Enabled = false;
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The combo holds 1-based page numbers, and ShowSite receives that number unchanged.
        /// </summary>
        private void cboCurrentPage_SelectedIndexChanged(object sender, EventArgs e)
        {
            int pageNumber = CLConvertFunctions.ConvertStringToInt(cboCurrentPage.Text);
            wpfUserControl1.ShowSite(pageNumber);
        }

        /// <summary>
        /// Enables or disables the range boxes first, then recalculates the page count and price.
        /// </summary>
        private void rdPrintAllPages_CheckedChanged(object sender, EventArgs e)
        {
            SetPageSettingGroupBox();
            CalculatePageSelection();
        }

        private void nExemplar_ValueChanged(object sender, EventArgs e)
        {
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

        private void SetPageSettingGroupBox()
        {
            if (rdPrintAllPages.Checked)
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
        /// In two-button mode this button always prints in colour.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {

            if (m_TwoButtonMode)
            {
                this.StartPrinting(true);
            }
            else
            {
                this.StartPrinting(chkColor.Checked);
            }
        }

        /// <summary>
        /// Checks that a printer is chosen and prices the job, stopping on a negative price. Under
        /// V2010 it then stores the job settings in CLPrinterPreview and calls CheckCredit with the
        /// price. Other protocols do nothing. The print buttons are disabled before the credit
        /// check and are not re-enabled here.
        /// </summary>
        private void StartPrinting(bool colour)
        {

            if (string.IsNullOrEmpty(cboPrinter.Text))
            {
                MessageBox.Show(ml.ml_string(62, "Bitte wählen Sie einen Drucker aus."), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            decimal price = GetPrintPrice(colour);

            if (price < 0)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog("Print-Price < 0. Aborting print.", "PreviewFrm.btnOK_Click", CLLogwriter.LogFileType.PrintPreviewLog);
                return;
            }

            switch (CLPrinterPreview.ProtocolVersion)
            {
                case CLPrinterPreview.ProtocolVersionEnum.V2010:
                    {
                        #region "V2010-Variante im Statement"

                        if (wpfUserControl1.GetPageCount() == 0)
                        {
                            return;
                        }
                        if (this.rdPrintOnlyPage.Checked)
                        {
                            // In range mode both bounds are required; CalculatePageSelection
                            // ignores empty boxes, so they can still be empty here.
                            if (string.IsNullOrEmpty(this.txtPrintPageFrom.Text) || string.IsNullOrEmpty(this.txtPrintPageTo.Text))
                            {
                                MessageBox.Show(ml.ml_string(104, "Bitte geben Sie sowohl eine Von- als auch eine Bis-Seite an, oder wählen Sie \"Alles\""), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return;
                            }
                        }
                        btnOK.Enabled = false;
                        btnOKSW.Enabled = false;
                        lblStatus.Text = ml.ml_string(58, "Guthaben wird überprüft ...");

                        if (rdPrintOnlyPage.Checked)
                        {
                            // The boxes are 1-based and CLPrinterPreview uses 0-based pages, so
                            // boxes 2..5 are stored as 1..4. Printing all of a 10-page document
                            // stores 0..9.
                            CLPrinterPreview.FromPage = Convert.ToInt32(txtPrintPageFrom.Text.Trim()) - 1;
                            CLPrinterPreview.ToPage = Convert.ToInt32(txtPrintPageTo.Text.Trim()) - 1;
                        }
                        else
                        {
                            CLPrinterPreview.FromPage = 0;
                            CLPrinterPreview.ToPage = this.wpfUserControl1.GetPageCount() - 1;
                        }

                        if (this.cboPrinter.SelectedItem is PrinterCBOItem)
                        {
                            CLPrinterPreview.EmfPrinter = (this.cboPrinter.SelectedItem as PrinterCBOItem).PrinterName;
                            CLPrinterPreview.EmfPrinterPrintServer = (cboPrinter.SelectedItem as PrinterCBOItem).PrintServerName;
                        }
                        else
                        {
                            // Wird benutzt wenn Inhalte von Drucker.dat (die Drucker müssen nicht im Gerät gefunden worden sein)
                            CLPrinterPreview.EmfPrinter = this.cboPrinter.Text;
                        }

                        // Copies are passed as text, for example "3".
                        CLPrinterPreview.EmfCopies = nExemplar.Value.ToString();

                        CLPrinterPreview.IsColorPrinting = colour;
                        CLPrinterPreview.IsLandscape = this.wpfUserControl1.getIsLandscape();
                        CLPrinterPreview.PrintDuplex = rbDuplexYes.Checked;

                        CLPrinterPreview.CheckCredit(price);

                        #endregion
                        break;
                    }
            }
        }

        /// <summary>
        /// Copies the source XPS to the same path plus ".cop", replacing any old copy. The viewer
        /// writes pages FromPage..ToPage into that copy. The path is returned and the copy is left
        /// on disk for the caller. Copy errors are ignored. Any other exception is logged and
        /// returns null.
        /// </summary>
        public override string GetXPSPathToPrint(int FromPage, int ToPage)
        {
            try
            {
                Logwriter.CLLogwriter.getInstance().WriteLog("Getting PageData:" + FromPage.ToString() + "-" + ToPage.ToString(), "GetXPSPathToPrint", CLLogwriter.LogFileType.PrintPreviewLog);
                string filePath = "";
                try
                {
                    filePath = CLPrinterPreview.PrinterPreviewData.EMFfolderUrl + ".cop";
                    if (File.Exists(filePath))
                        File.Delete(filePath);
                    File.Copy(CLPrinterPreview.PrinterPreviewData.EMFfolderUrl, filePath);
                }
                catch { }

                this.wpfUserControl1.GetXPSforPrinting(filePath, FromPage, ToPage);
                DeleteTempFiles();
                return filePath;
            }
            catch (Exception ex)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "GetXPSPathToPrint", CLLogwriter.LogFileType.PrintPreviewLog);
            }
            return null;
        }

        /// <summary>
        /// Works like GetXPSPathToPrint, but returns the bytes the viewer produces and then deletes
        /// the copy. Failures return an empty array.
        /// </summary>
        public override byte[] GetPageData(int FromPage, int ToPage)
        {
            try
            {
                Logwriter.CLLogwriter.getInstance().WriteLog("Getting PageData:" + FromPage.ToString() + "-" + ToPage.ToString(), "GetPageData", CLLogwriter.LogFileType.PrintPreviewLog);
                string filePath = "";
                try
                {
                    filePath = CLPrinterPreview.PrinterPreviewData.EMFfolderUrl + ".cop";
                    if (File.Exists(filePath))
                        File.Delete(filePath);
                    File.Copy(CLPrinterPreview.PrinterPreviewData.EMFfolderUrl, filePath);
                }
                catch { }

                byte[] b = this.wpfUserControl1.GetXPSforPrinting(filePath, FromPage, ToPage);
                DeleteTempFiles();
                try
                {
                    File.Delete(filePath);
                }
                catch { }
                return b;
            }
            catch (Exception ex)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "GetPageData", CLLogwriter.LogFileType.PrintPreviewLog);
            }
            return new byte[] { };
        }

        /// <summary>
        /// Marshals to the UI thread, then removes the document from the WPF viewer.
        /// </summary>
        public override void ClearDocumentUsings()
        {
            if (this.InvokeRequired)
            {
                DeleteDlg del = new DeleteDlg(ClearDocumentUsings);
                this.Invoke((System.Delegate)del);
                return;
            }
            this.wpfUserControl1.RemoveDocumentFromXPSViewer();
        }

        /// <summary>
        /// Marshals to the UI thread and asks the viewer to delete its temporary files. Every
        /// exception, including one from Invoke, is ignored.
        /// </summary>
        private void DeleteTempFiles()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    DeleteDlg del = new DeleteDlg(DeleteTempFiles);
                    this.Invoke((System.Delegate)del);
                    return;
                }

                this.wpfUserControl1.DeleteTmpFiles();


            }
            catch { }
        }

        /// <summary>
        /// Reflects the last PrinterCBOItem selection, not necessarily the current combo text.
        /// </summary>
        public override string GetPrintServerNameForSelectedPrinter()
        {
            return m_SelectedPrintersPrintServer;
        }

        /// <summary>
        /// Falls back to the combo text when the selection is not a PrinterCBOItem.
        /// </summary>
        private string GetSelectedPrinterName()
        {
            if (cboPrinter.SelectedItem is PrinterCBOItem)
            {
                return (cboPrinter.SelectedItem as PrinterCBOItem).PrinterName;
            }
            else
            {
                return cboPrinter.Text;
            }
        }


        /// <summary>
        /// Restores the thread UI culture from the runtime settings and ignores any failure. Only a
        /// close started by the user asks for confirmation, and only when m_DoNotAskForClose is
        /// false. m_IsClosingQuestionShown stays true after a Yes. Temporary files are deleted
        /// unless the close is cancelled.
        /// </summary>
        void CLXPSPreview_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(CLRuntimeSettings.GetInstance().ActualClientLanguage);
            }
            catch { }

            if (!m_DoNotAskForClose && e.CloseReason == CloseReason.UserClosing)
            {
                m_IsClosingQuestionShown = true;
                // Nur beim aktiven schließen muss gefragt werden.
                if (MessageBox.Show(ml.ml_string(89, "Möchten Sie den Druckvorgang wirklich abbrechen?"), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    e.Cancel = true;
                    m_IsClosingQuestionShown = false;
                    return;
                }
            }
            DeleteTempFiles();
        }

        /// <summary>
        /// Closes the wait dialog once the preview is visible and starts a timer that fires every 2
        /// seconds; BringToFrontTimer_Tick handles it.
        /// </summary>
        private void CLXPSPreview_Shown(object sender, EventArgs e)
        {
            CLPrinterPreview.CloseWaitForPrintViewDialog();

            this.SetTopLevel(true);
            m_BringToFrontTimer = new Timer();
            m_BringToFrontTimer.Interval = 2000;
            m_BringToFrontTimer.Tick += new EventHandler(BringToFrontTimer_Tick);
            m_BringToFrontTimer.Start();
        }

        /// <summary>
        /// Raised through LanguageChanged. These texts drop the prices that SetPagePrice puts in
        /// the checkbox captions until the next repricing, and the rate label reverts to its
        /// per-page text.
        /// </summary>
        protected override void ml_UpdateControls()
        {
            base.ml_UpdateControls();

            this.btnCancel.Text = ml.ml_string(2, "Abbrechen");
            this.chkBlack.Text = ml.ml_string(19, "Schwarz/Weiss");
            this.chkColor.Text = ml.ml_string(18, "Farbe");
            this.gbPages.Text = ml.ml_string(56, "Seiten");
            this.gbPrintStyle.Text = ml.ml_string(93, "Ausdruck");
            this.label1.Text = ml.ml_string(102, "Drucker");
            this.lblDuplex.Text = ml.ml_string(94, "Beidseitig drucken");
            this.lblFreePrintsCount.Text = ml.ml_string(82, "Kostenfreie Seiten:");
            this.lblPageCount.Text = ml.ml_string(21, "Seitenanzahl:");
            lblPreviewPage.Text = ml.ml_string(97, "Vorschau-Seite:");
            this.lblPriceComplete.Text = ml.ml_string(22, "Gesamtpreis:");
            this.lblPricePerPageOrMinute.Text = ml.ml_string(23, "Preis pro Seite:");
            this.lblPrintCount.Text = ml.ml_string(103, "Anzahl Ausdrucke");
            this.rbDuplexNo.Text = ml.ml_string(95, "Nein");
            this.rbDuplexYes.Text = ml.ml_string(96, "Ja");
            this.rdPrintAllPages.Text = ml.ml_string(28, "Alles");
            this.rdPrintOnlyPage.Text = ml.ml_string(27, "Seite:");

        }

        /// <summary>
        /// Keeps the pair exclusive. Setting chkColor raises chkColor_CheckedChanged, which sets
        /// chkBlack to the value it already has, so the exchange stops after one step. Outside
        /// SetPagePrice, both handlers reprice, so one toggle runs SetPagePrice twice.
        /// </summary>
        private void chkBlack_CheckedChanged(object sender, EventArgs e)
        {
            chkColor.Checked = !chkBlack.Checked;
            SetColorModeFontStyle();

            if (m_NoCheckPriceChangeEvent)
                return;

            SetPagePrice(false);
        }

        /// <summary>
        /// Mirror of chkBlack_CheckedChanged with the roles swapped.
        /// </summary>
        private void chkColor_CheckedChanged(object sender, EventArgs e)
        {
            chkBlack.Checked = !chkColor.Checked;
            SetColorModeFontStyle();

            if (m_NoCheckPriceChangeEvent)
                return;

            SetPagePrice(false);
        }


        private void SetColorModeFontStyle()
        {
            if (chkBlack.Checked)
                SetCheckBoxFontStyle(chkBlack, FontStyle.Bold);
            else
                SetCheckBoxFontStyle(chkBlack, FontStyle.Regular);

            if (chkColor.Checked)
                SetCheckBoxFontStyle(chkColor, FontStyle.Bold);
            else
                SetCheckBoxFontStyle(chkColor, FontStyle.Regular);
        }

        /// <summary>
        /// Replaces the checkbox font only when the style differs. The old font is disposed only if
        /// it is not the parent's font object, because a font inherited from the parent is still
        /// used by the parent.
        /// </summary>
        private void SetCheckBoxFontStyle(CheckBox box, FontStyle style)
        {
            Font oldFont = box.Font;
            if (oldFont.Style == style)
                return;
            box.Font = new Font(oldFont, style);
            if (box.Parent == null || !object.ReferenceEquals(oldFont, box.Parent.Font))
                oldFont.Dispose();
        }


        /// <summary>
        /// With AutoCheck off, a click can only select this mode. Clicking it while it is already
        /// checked changes nothing, and it is unchecked only through the mirror handler.
        /// </summary>
        private void chkBlack_Click(object sender, EventArgs e)
        {
            chkBlack.Checked = true;
        }

        private void chkColor_Click(object sender, EventArgs e)
        {
            chkColor.Checked = true;
        }

        /// <summary>
        /// Steps back one preview page, stopping at the first.
        /// </summary>
        private void btnPageDown_Click(object sender, EventArgs e)
        {
            if (this.cboCurrentPage.SelectedIndex > 0)
            {
                this.cboCurrentPage.SelectedIndex--;
            }
        }

        /// <summary>
        /// Steps forward one preview page, stopping at the last.
        /// </summary>
        private void btnPageUp_Click(object sender, EventArgs e)
        {
            if (this.cboCurrentPage.SelectedIndex + 1 < this.cboCurrentPage.Items.Count)
            {
                this.cboCurrentPage.SelectedIndex++;
            }
        }

        /// <summary>
        /// Removes the LanguageChanged subscription added in the constructor, so the static event
        /// no longer holds this form.
        /// </summary>
        public void CLXPSPreview_Disposed(object sender, EventArgs e)
        {
            MLRuntime.MLRuntime.LanguageChanged -= new MLRuntime.MLRuntime.LanguageChangedDelegate(ml_UpdateControls);
        }

        /// <summary>
        /// Always prints black/white, whatever checkbox is checked.
        /// </summary>
        private void btnOKSW_Click(object sender, EventArgs e)
        {
            this.StartPrinting(false);
        }

        /// <summary>
        /// Shows the second print button and hides the rate, free-page, total and mode controls,
        /// because each button now shows its own total. btnOKSW takes the Cancel button's back
        /// colour.
        /// </summary>
        internal override void EnableTwoButtonMode()
        {
            m_TwoButtonMode = true;
            btnOKSW.Visible = true;
            lblFreePrintsCount.Visible = false;
            lblPricePerPageOrMinute.Visible = false;
            lblPriceComplete.Visible = false;
            txtPricePage.Visible = false;
            txtFreePrintsCount.Visible = false;
            txtPricePrint.Visible = false;
            chkBlack.Visible = false;
            chkColor.Visible = false;
            btnOKSW.BackColor = btnCancel.BackColor;
        }
    }
}
