namespace RaldeZa
{
    partial class WLANService
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Initialisierung der Komponente(n).
        /// </summary>
        private void InitializeComponent()
        {

            this.ServiceName = "HotSpotService";
        }
        #endregion
    }
}
