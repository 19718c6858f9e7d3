using PrintBill.Classes;
using System.Collections.ObjectModel;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;

namespace PrintBill
{
    /// <summary>
    /// SHOWCONFIG: the local printers with a check box each; the checked ones are the billed printers
    /// (name and port) that CLSettings saves to CALTETIAConfig.dat.
    /// </summary>
    public partial class PrinterSetupDialog : Window
    {
        public PrinterSetupDialog()
        {
            InitializeComponent();

            ObservableCollection<BilledPrinter> billedPrinters = CLSettings.GetInstance().Printers;
            foreach (PrintQueue queue in new LocalPrintServer().GetPrintQueues())
            {
                BilledPrinter billed = billedPrinters == null ? null : billedPrinters.FirstOrDefault(x => x.PrinterName == queue.Name);
                lstPrinters.Items.Add(new CheckBox
                {
                    Content = queue.Name,
                    IsChecked = billed != null,
                    Tag = billed != null ? billed.OriginalPortName : queue.QueuePort.Name
                });
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<BilledPrinter> printers = new ObservableCollection<BilledPrinter>();
            foreach (CheckBox item in lstPrinters.Items)
            {
                if (item.IsChecked == true)
                {
                    printers.Add(new BilledPrinter { PrinterName = (string)item.Content, OriginalPortName = (string)item.Tag });
                }
            }
            CLSettings.GetInstance().Printers = printers;
            CLSettings.GetInstance().Save();
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
