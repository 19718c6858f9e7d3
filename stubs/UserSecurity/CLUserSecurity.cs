// Stand-in for the Windows desktop lock of UserSecurity (the "dwl" keyboard and mouse hook DLL that Winlogon
// loads once the GINA replacement is gone). There is no Winlogon or hook here: InstallDwl has nothing to install.
namespace UserSecurity
{
    public class CLUserSecurity
    {
        private static CLUserSecurity instance;

        public static CLUserSecurity getInstance()
        {
            if (instance == null)
                instance = new CLUserSecurity();
            return instance;
        }

        public void InstallDwl()
        {
        }
    }
}
