namespace CXPluginInstallHandler
{
    partial class CXPluginInstallHandler
    {
        private System.ComponentModel.IContainer components = null;
        private static string localappdata_path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
        private static string cxplugintmpfilepath = localappdata_path + "\\EvdezaMeeting\\CXPluginConfigFiles";
        private static bool IsUserAdmin = IsCurrentlyLoggedinUserIsAdmin(System.Security.Principal.WindowsIdentity.GetCurrent().Name);
    }
}
