/*
 * Registers the program as a Windows service that runs under the LocalSystem account and starts
 * automatically. Install tooling finds this installer through the RunInstaller attribute.
 */
using System.Configuration.Install;
using System.ComponentModel;
using System.ServiceProcess;
namespace RaldeZa
{
    [RunInstaller(true)]
    public class InstallerService : Installer
    {
        private IContainer components = null;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;

        public InstallerService()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new ServiceProcessInstaller();
            this.serviceInstaller1 = new ServiceInstaller();

            this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            this.serviceInstaller1.DisplayName = "HotSpotService";
            this.serviceInstaller1.ServiceName = "HotSpotService";
            this.serviceInstaller1.StartType = ServiceStartMode.Automatic;
            this.Installers.AddRange(new Installer[] { this.serviceProcessInstaller1, this.serviceInstaller1 });
        }
    }
}
