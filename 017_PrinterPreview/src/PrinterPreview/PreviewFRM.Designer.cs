using System;
using System.Drawing;
using AdvancedTCPCommunication;
using System.ComponentModel;
using System.Windows.Forms;
using BaseFunctions.ConvertFunctions;

namespace PrinterPreview
{
	public partial class PreviewFRM
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewFRM));

            this.panellBottomTop = new System.Windows.Forms.Panel();
            this.lblStatus = new System.Windows.Forms.Label();
            this.panelBottomTopRight = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.panelTop = new System.Windows.Forms.Panel();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.btnSmaler = new System.Windows.Forms.Button();
            this.btnBigger = new System.Windows.Forms.Button();
            this.cboScale = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panelPrintType = new System.Windows.Forms.Panel();
            this.rdPrintBlackWhite = new System.Windows.Forms.RadioButton();
            this.rdPrintColor = new System.Windows.Forms.RadioButton();
            this.btnRequestFaxPrice = new System.Windows.Forms.Button();
            this.txtFaxNumber = new System.Windows.Forms.AdvancedTextBox();
            this.rbFax = new System.Windows.Forms.RadioButton();
            this.rbPrinter = new System.Windows.Forms.RadioButton();
            this.lblPrintType = new System.Windows.Forms.Label();
            this.cboPrinter = new System.Windows.Forms.ComboBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lblPageCount = new System.Windows.Forms.Label();
            this.txtPages = new System.Windows.Forms.TextBox();
            this.lblPriceComplete = new System.Windows.Forms.Label();
            this.txtPricePrint = new System.Windows.Forms.TextBox();
            this.lblFreePrintsCount = new System.Windows.Forms.Label();
            this.lblPricePerPageOrMinute = new System.Windows.Forms.Label();
            this.txtFreePrintsCount = new System.Windows.Forms.TextBox();
            this.txtPricePage = new System.Windows.Forms.TextBox();
            this.panelMiddle = new System.Windows.Forms.Panel();
            this.EMFPreview = new System.Windows.Forms.PictureBox();
            this.panelMiddleLeft = new System.Windows.Forms.Panel();
            this.tvPageList = new System.Windows.Forms.TreeView();
            this.panelMiddleLeftBottom = new System.Windows.Forms.Panel();
            this.gbPages = new System.Windows.Forms.GroupBox();
            this.txtPrintPageTo = new System.Windows.Forms.AdvancedTextBox();
            this.txtPrintPageFrom = new System.Windows.Forms.AdvancedTextBox();
            this.nExemplar = new System.Windows.Forms.NumericUpDown();
            this.lblPrintCount = new System.Windows.Forms.Label();
            this.lbPageTo = new System.Windows.Forms.Label();
            this.rdPrintOnlyPage = new System.Windows.Forms.RadioButton();
            this.rdPrintAllPages = new System.Windows.Forms.RadioButton();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.panellBottomTop.SuspendLayout();
            this.panelBottomTopRight.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panelPrintType.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.panelMiddle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.EMFPreview)).BeginInit();
            this.panelMiddleLeft.SuspendLayout();
            this.panelMiddleLeftBottom.SuspendLayout();
            this.gbPages.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nExemplar)).BeginInit();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // panellBottomTop
            // 
            this.panellBottomTop.Controls.Add(this.lblStatus);
            this.panellBottomTop.Controls.Add(this.panelBottomTopRight);
            resources.ApplyResources(this.panellBottomTop, "panellBottomTop");
            this.panellBottomTop.Name = "panellBottomTop";
            // 
            // lblStatus
            // 
            resources.ApplyResources(this.lblStatus, "lblStatus");
            this.lblStatus.Name = "lblStatus";
            // 
            // panelBottomTopRight
            // 
            this.panelBottomTopRight.Controls.Add(this.btnCancel);
            this.panelBottomTopRight.Controls.Add(this.btnOK);
            resources.ApplyResources(this.panelBottomTopRight, "panelBottomTopRight");
            this.panelBottomTopRight.Name = "panelBottomTopRight";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.EnabledChanged += new System.EventHandler(this.btnOK_EnabledChanged);
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.groupBox4);
            this.panelTop.Controls.Add(this.groupBox1);
            this.panelTop.Controls.Add(this.groupBox3);
            resources.ApplyResources(this.panelTop, "panelTop");
            this.panelTop.Name = "panelTop";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.btnSmaler);
            this.groupBox4.Controls.Add(this.btnBigger);
            this.groupBox4.Controls.Add(this.cboScale);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // btnSmaler
            // 
            resources.ApplyResources(this.btnSmaler, "btnSmaler");
            this.btnSmaler.Name = "btnSmaler";
            this.btnSmaler.Click += new System.EventHandler(this.btnSmaler_Click);
            // 
            // btnBigger
            // 
            resources.ApplyResources(this.btnBigger, "btnBigger");
            this.btnBigger.Name = "btnBigger";
            this.btnBigger.Click += new System.EventHandler(this.btnBigger_Click);
            // 
            // cboScale
            // 
            resources.ApplyResources(this.cboScale, "cboScale");
            this.cboScale.Name = "cboScale";
            this.cboScale.SelectedIndexChanged += new System.EventHandler(this.cboScale_SelectedIndexChanged);
            this.cboScale.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cboScale_KeyPress);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.panelPrintType);
            this.groupBox1.Controls.Add(this.btnRequestFaxPrice);
            this.groupBox1.Controls.Add(this.txtFaxNumber);
            this.groupBox1.Controls.Add(this.rbFax);
            this.groupBox1.Controls.Add(this.rbPrinter);
            this.groupBox1.Controls.Add(this.lblPrintType);
            this.groupBox1.Controls.Add(this.cboPrinter);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // panelPrintType
            // 
            this.panelPrintType.Controls.Add(this.rdPrintBlackWhite);
            this.panelPrintType.Controls.Add(this.rdPrintColor);
            resources.ApplyResources(this.panelPrintType, "panelPrintType");
            this.panelPrintType.Name = "panelPrintType";
            // 
            // rdPrintBlackWhite
            // 
            resources.ApplyResources(this.rdPrintBlackWhite, "rdPrintBlackWhite");
            this.rdPrintBlackWhite.Name = "rdPrintBlackWhite";
            this.rdPrintBlackWhite.CheckedChanged += new System.EventHandler(this.rdPrintBlackWhite_CheckedChanged);
            // 
            // rdPrintColor
            // 
            resources.ApplyResources(this.rdPrintColor, "rdPrintColor");
            this.rdPrintColor.Name = "rdPrintColor";
            // 
            // btnRequestFaxPrice
            // 
            resources.ApplyResources(this.btnRequestFaxPrice, "btnRequestFaxPrice");
            this.btnRequestFaxPrice.Name = "btnRequestFaxPrice";
            this.btnRequestFaxPrice.UseVisualStyleBackColor = true;
            this.btnRequestFaxPrice.Click += new System.EventHandler(this.btnRequestFaxPrice_Click);
            // 
            // txtFaxNumber
            // 
            this.txtFaxNumber.AutoEnterToTab = true;
            this.txtFaxNumber.CurrencyFormatString = "0.00";
            resources.ApplyResources(this.txtFaxNumber, "txtFaxNumber");
            this.txtFaxNumber.InvalidCharacters = null;
            this.txtFaxNumber.isCurrencyBox = false;
            this.txtFaxNumber.IsNumberBox = false;
            this.txtFaxNumber.Name = "txtFaxNumber";
            this.txtFaxNumber.ValidCharacters = "0123456789";
            // 
            // rbFax
            // 
            resources.ApplyResources(this.rbFax, "rbFax");
            this.rbFax.Name = "rbFax";
            this.rbFax.TabStop = true;
            this.rbFax.UseVisualStyleBackColor = true;
            this.rbFax.CheckedChanged += new System.EventHandler(this.rbFax_CheckedChanged);
            // 
            // rbPrinter
            // 
            resources.ApplyResources(this.rbPrinter, "rbPrinter");
            this.rbPrinter.Checked = true;
            this.rbPrinter.Name = "rbPrinter";
            this.rbPrinter.TabStop = true;
            this.rbPrinter.UseVisualStyleBackColor = true;
            this.rbPrinter.CheckedChanged += new System.EventHandler(this.rbPrinter_CheckedChanged);
            // 
            // lblPrintType
            // 
            resources.ApplyResources(this.lblPrintType, "lblPrintType");
            this.lblPrintType.Name = "lblPrintType";
            // 
            // cboPrinter
            // 
            this.cboPrinter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboPrinter, "cboPrinter");
            this.cboPrinter.Name = "cboPrinter";
            this.cboPrinter.Sorted = true;
            this.cboPrinter.SelectedIndexChanged += new System.EventHandler(this.cboPrinter_SelectedIndexChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.lblPageCount);
            this.groupBox3.Controls.Add(this.txtPages);
            this.groupBox3.Controls.Add(this.lblPriceComplete);
            this.groupBox3.Controls.Add(this.txtPricePrint);
            this.groupBox3.Controls.Add(this.lblFreePrintsCount);
            this.groupBox3.Controls.Add(this.lblPricePerPageOrMinute);
            this.groupBox3.Controls.Add(this.txtFreePrintsCount);
            this.groupBox3.Controls.Add(this.txtPricePage);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // lblPageCount
            // 
            resources.ApplyResources(this.lblPageCount, "lblPageCount");
            this.lblPageCount.Name = "lblPageCount";
            // 
            // txtPages
            // 
            resources.ApplyResources(this.txtPages, "txtPages");
            this.txtPages.Name = "txtPages";
            this.txtPages.ReadOnly = true;
            this.txtPages.TabStop = false;
            // 
            // lblPriceComplete
            // 
            resources.ApplyResources(this.lblPriceComplete, "lblPriceComplete");
            this.lblPriceComplete.Name = "lblPriceComplete";
            // 
            // txtPricePrint
            // 
            this.txtPricePrint.BackColor = System.Drawing.Color.Yellow;
            resources.ApplyResources(this.txtPricePrint, "txtPricePrint");
            this.txtPricePrint.Name = "txtPricePrint";
            this.txtPricePrint.ReadOnly = true;
            this.txtPricePrint.TabStop = false;
            // 
            // lblFreePrintsCount
            // 
            resources.ApplyResources(this.lblFreePrintsCount, "lblFreePrintsCount");
            this.lblFreePrintsCount.Name = "lblFreePrintsCount";
            // 
            // lblPricePerPageOrMinute
            // 
            resources.ApplyResources(this.lblPricePerPageOrMinute, "lblPricePerPageOrMinute");
            this.lblPricePerPageOrMinute.Name = "lblPricePerPageOrMinute";
            // 
            // txtFreePrintsCount
            // 
            resources.ApplyResources(this.txtFreePrintsCount, "txtFreePrintsCount");
            this.txtFreePrintsCount.Name = "txtFreePrintsCount";
            this.txtFreePrintsCount.ReadOnly = true;
            this.txtFreePrintsCount.TabStop = false;
            // 
            // txtPricePage
            // 
            resources.ApplyResources(this.txtPricePage, "txtPricePage");
            this.txtPricePage.Name = "txtPricePage";
            this.txtPricePage.ReadOnly = true;
            this.txtPricePage.TabStop = false;
            // 
            // panelMiddle
            // 
            this.panelMiddle.Controls.Add(this.EMFPreview);
            this.panelMiddle.Controls.Add(this.panelMiddleLeft);
            resources.ApplyResources(this.panelMiddle, "panelMiddle");
            this.panelMiddle.Name = "panelMiddle";
            this.panelMiddle.Resize += new System.EventHandler(this.panelMiddle_Resize);
            // 
            // EMFPreview
            // 
            this.EMFPreview.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.EMFPreview, "EMFPreview");
            this.EMFPreview.Name = "EMFPreview";
            this.EMFPreview.TabStop = false;
            this.EMFPreview.MouseDown += new System.Windows.Forms.MouseEventHandler(this.EMFPreview_MouseDown);
            this.EMFPreview.MouseMove += new System.Windows.Forms.MouseEventHandler(this.EMFPreview_MouseMove);
            this.EMFPreview.MouseUp += new System.Windows.Forms.MouseEventHandler(this.EMFPreview_MouseUp);
            // 
            // panelMiddleLeft
            // 
            this.panelMiddleLeft.Controls.Add(this.tvPageList);
            this.panelMiddleLeft.Controls.Add(this.panelMiddleLeftBottom);
            resources.ApplyResources(this.panelMiddleLeft, "panelMiddleLeft");
            this.panelMiddleLeft.Name = "panelMiddleLeft";
            // 
            // tvPageList
            // 
            this.tvPageList.HideSelection = false;
            resources.ApplyResources(this.tvPageList, "tvPageList");
            this.tvPageList.ItemHeight = 16;
            this.tvPageList.Name = "tvPageList";
            this.tvPageList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvPageList_AfterSelect);
            // 
            // panelMiddleLeftBottom
            // 
            this.panelMiddleLeftBottom.Controls.Add(this.gbPages);
            resources.ApplyResources(this.panelMiddleLeftBottom, "panelMiddleLeftBottom");
            this.panelMiddleLeftBottom.Name = "panelMiddleLeftBottom";
            // 
            // gbPages
            // 
            this.gbPages.Controls.Add(this.txtPrintPageTo);
            this.gbPages.Controls.Add(this.txtPrintPageFrom);
            this.gbPages.Controls.Add(this.nExemplar);
            this.gbPages.Controls.Add(this.lblPrintCount);
            this.gbPages.Controls.Add(this.lbPageTo);
            this.gbPages.Controls.Add(this.rdPrintOnlyPage);
            this.gbPages.Controls.Add(this.rdPrintAllPages);
            resources.ApplyResources(this.gbPages, "gbPages");
            this.gbPages.Name = "gbPages";
            this.gbPages.TabStop = false;
            // 
            // txtPrintPageTo
            // 
            this.txtPrintPageTo.AutoEnterToTab = true;
            this.txtPrintPageTo.CurrencyFormatString = "0.00";
            this.txtPrintPageTo.InvalidCharacters = null;
            this.txtPrintPageTo.isCurrencyBox = false;
            this.txtPrintPageTo.IsNumberBox = false;
            resources.ApplyResources(this.txtPrintPageTo, "txtPrintPageTo");
            this.txtPrintPageTo.Name = "txtPrintPageTo";
            this.txtPrintPageTo.ValidCharacters = "1234567890";
            this.txtPrintPageTo.TextChanged += new System.EventHandler(this.txtPrintPageTo_TextChanged);
            // 
            // txtPrintPageFrom
            // 
            this.txtPrintPageFrom.AutoEnterToTab = true;
            this.txtPrintPageFrom.CurrencyFormatString = "0.00";
            this.txtPrintPageFrom.InvalidCharacters = null;
            this.txtPrintPageFrom.isCurrencyBox = false;
            this.txtPrintPageFrom.IsNumberBox = false;
            resources.ApplyResources(this.txtPrintPageFrom, "txtPrintPageFrom");
            this.txtPrintPageFrom.Name = "txtPrintPageFrom";
            this.txtPrintPageFrom.ValidCharacters = "1234567890";
            this.txtPrintPageFrom.TextChanged += new System.EventHandler(this.txtPrintPageFrom_TextChanged);
            // 
            // nExemplar
            // 
            resources.ApplyResources(this.nExemplar, "nExemplar");
            this.nExemplar.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.nExemplar.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nExemplar.Name = "nExemplar";
            this.nExemplar.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nExemplar.ValueChanged += new System.EventHandler(this.nExemplar_ValueChanged);
            // 
            // lblPrintCount
            // 
            resources.ApplyResources(this.lblPrintCount, "lblPrintCount");
            this.lblPrintCount.Name = "lblPrintCount";
            // 
            // lbPageTo
            // 
            resources.ApplyResources(this.lbPageTo, "lbPageTo");
            this.lbPageTo.Name = "lbPageTo";
            // 
            // rdPrintOnlyPage
            // 
            resources.ApplyResources(this.rdPrintOnlyPage, "rdPrintOnlyPage");
            this.rdPrintOnlyPage.Name = "rdPrintOnlyPage";
            // 
            // rdPrintAllPages
            // 
            resources.ApplyResources(this.rdPrintAllPages, "rdPrintAllPages");
            this.rdPrintAllPages.Name = "rdPrintAllPages";
            this.rdPrintAllPages.CheckedChanged += new System.EventHandler(this.rdPrintAllPages_CheckedChanged);
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.panellBottomTop);
            resources.ApplyResources(this.panelBottom, "panelBottom");
            this.panelBottom.Name = "panelBottom";
            // 
            // PreviewFRM
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelMiddle);
            this.Controls.Add(this.panelTop);
            this.Controls.Add(this.panelBottom);
            this.Name = "PreviewFRM";
            this.Closed += new System.EventHandler(this.PreviewFRM_Closed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PreviewFRM_FormClosing);
            this.Load += new System.EventHandler(this.PreviewFRM_Load);
            this.Shown += new System.EventHandler(this.PreviewFRM_Shown);
            this.Resize += new System.EventHandler(this.PreviewFRM_Resize);
            this.panellBottomTop.ResumeLayout(false);
            this.panellBottomTop.PerformLayout();
            this.panelBottomTopRight.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panelPrintType.ResumeLayout(false);
            this.panelPrintType.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.panelMiddle.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.EMFPreview)).EndInit();
            this.panelMiddleLeft.ResumeLayout(false);
            this.panelMiddleLeftBottom.ResumeLayout(false);
            this.gbPages.ResumeLayout(false);
            this.gbPages.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nExemplar)).EndInit();
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }

		#endregion

        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label lblPageCount;
        private System.Windows.Forms.TextBox txtPages;
        private System.Windows.Forms.Label lblPriceComplete;
        private System.Windows.Forms.TextBox txtPricePrint;
        private System.Windows.Forms.Label lblPricePerPageOrMinute;
        private System.Windows.Forms.TextBox txtPricePage;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblPrintType;
        private System.Windows.Forms.RadioButton rdPrintColor;
        private System.Windows.Forms.RadioButton rdPrintBlackWhite;
        private System.Windows.Forms.ComboBox cboPrinter;
        private System.Windows.Forms.Panel panelMiddle;
        private System.Windows.Forms.Panel panelMiddleLeft;
        private System.Windows.Forms.TreeView tvPageList;
        private System.Windows.Forms.PictureBox EMFPreview;
        private System.Windows.Forms.Panel panelMiddleLeftBottom;
        private System.Windows.Forms.GroupBox gbPages;
        private System.Windows.Forms.NumericUpDown nExemplar;
        private System.Windows.Forms.Label lblPrintCount;
        private System.Windows.Forms.Label lbPageTo;
        private System.Windows.Forms.RadioButton rdPrintOnlyPage;
        private System.Windows.Forms.RadioButton rdPrintAllPages;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.ComboBox cboScale;
        private System.Windows.Forms.Button btnBigger;
        private System.Windows.Forms.Button btnSmaler;
        private System.Windows.Forms.Panel panellBottomTop;
        private System.Windows.Forms.Panel panelBottomTopRight;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.AdvancedTextBox txtPrintPageTo;
        private System.Windows.Forms.AdvancedTextBox txtPrintPageFrom;
        private System.Windows.Forms.Button btnRequestFaxPrice;
        private System.Windows.Forms.AdvancedTextBox txtFaxNumber;
        private System.Windows.Forms.RadioButton rbFax;
        private System.Windows.Forms.RadioButton rbPrinter;
        private System.Windows.Forms.Panel panelPrintType;
        private System.Windows.Forms.Label lblFreePrintsCount;
        private System.Windows.Forms.TextBox txtFreePrintsCount;
	}
}
