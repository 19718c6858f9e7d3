using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrinterPreview
{
    /// <summary>
    /// Asked for when the service answers the credit check with PAYMENTREQUIRED: the customer enters a login code
    /// whose account pays the print job (SENDPAYMENT). ShowError shows the service's reason when it refuses.
    /// </summary>
    public class CLPaymentDialog : Form
    {
        private Label lblInfo;
        private TextBox txtLoginCode;
        private Button btnOK;
        private Button btnCancel;

        public CLPaymentDialog()
        {
            lblInfo = new Label();
            txtLoginCode = new TextBox();
            btnOK = new Button();
            btnCancel = new Button();

            lblInfo.Location = new Point(12, 12);
            lblInfo.Size = new Size(336, 48);
            lblInfo.Text = "Ihr Guthaben reicht nicht für diesen Ausdruck. Bitte geben Sie einen Login-Code ein, mit dem der Ausdruck bezahlt wird:";
            txtLoginCode.Location = new Point(12, 64);
            txtLoginCode.Size = new Size(336, 20);
            btnOK.Location = new Point(180, 98);
            btnOK.Size = new Size(80, 26);
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnCancel.Location = new Point(268, 98);
            btnCancel.Size = new Size(80, 26);
            btnCancel.Text = "Abbrechen";
            btnCancel.DialogResult = DialogResult.Cancel;

            ClientSize = new Size(360, 136);
            Controls.AddRange(new Control[] { lblInfo, txtLoginCode, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            Text = Application.ProductName;
        }

        /// <summary>The login code the customer entered.</summary>
        public string LoginCode
        {
            get { return txtLoginCode.Text.Trim(); }
        }

        /// <summary>Shows why the payment was refused (text from the service).</summary>
        public void ShowError(string message)
        {
            if (CLPrinterPreview.myPreviewFrm != null)
                CLPrinterPreview.myPreviewFrm.ShowMessageBox(message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
                MessageBox.Show(message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
