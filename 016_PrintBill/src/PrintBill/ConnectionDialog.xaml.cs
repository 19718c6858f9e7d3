using System.Windows;

namespace PrintBill
{
    /// <summary>
    /// SHOWCONFIG, first step: the printer setup opens only when the client service answers.
    /// </summary>
    public partial class ConnectionDialog : Window
    {
        public ConnectionDialog()
        {
            InitializeComponent();
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            if (ObjMngCommunication.Instance.Connect())
            {
                DialogResult = true;
                return;
            }
            txtStatus.Text = "Keine Verbindung zum Service.";
        }
    }
}
