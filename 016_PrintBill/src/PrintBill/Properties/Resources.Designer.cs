namespace PrintBill.Properties
{
    /// <summary>
    /// The texts of the print-bill window (German, Resources.resx).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("PrintBill.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string Druckvorschau
        {
            get { return ResourceManager.GetString("Druckvorschau"); }
        }

        internal static string Ihr_Guthaben_reicht_nicht_für_
        {
            get { return ResourceManager.GetString("Ihr_Guthaben_reicht_nicht_für_"); }
        }

        internal static string Total
        {
            get { return ResourceManager.GetString("Total"); }
        }

        internal static string Total_0
        {
            get { return ResourceManager.GetString("Total_0"); }
        }

        internal static string Color_Count_0
        {
            get { return ResourceManager.GetString("Color_Count_0"); }
        }

        internal static string Black_White_Count_0
        {
            get { return ResourceManager.GetString("Black_White_Count_0"); }
        }

        internal static string Pagesize_0
        {
            get { return ResourceManager.GetString("Pagesize_0"); }
        }

        internal static string Preis_data_Price_ToString
        {
            get { return ResourceManager.GetString("Preis_data_Price_ToString"); }
        }

        internal static string Exemplare_0
        {
            get { return ResourceManager.GetString("Exemplare_0"); }
        }

        internal static string Ausdruck_nicht_möglich_da_es_s
        {
            get { return ResourceManager.GetString("Ausdruck_nicht_möglich_da_es_s"); }
        }
    }
}
