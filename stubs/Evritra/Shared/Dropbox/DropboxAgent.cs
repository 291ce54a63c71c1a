// Stand-in for the vendor's Dropbox agent: the Dropbox install state from the Windows Uninstall
// keys (a "Dropbox" entry machine-wide under HKLM, per user under HKCU, or none).
using Evritra.WelcomeApp.Shared.Utilities;

namespace Evritra.DropboxAPI
{
    public class DropboxAgent
    {
        public enum DropboxInstallStatus
        {
            ShouldInstall = 0,
            Installed = 1,
            MachineInstalled = 2,
            UserInstalled = 3
        }

        public static DropboxAgent Instance { get; } = new DropboxAgent();

        public DropboxInstallStatus GetDropboxInstallStatus()
        {
            if (RegistryFacts.FindUninstallValue("Dropbox", "DisplayName", true, false) != null)
            {
                return DropboxInstallStatus.MachineInstalled;
            }
            if (RegistryFacts.FindUninstallValue("Dropbox", "DisplayName", false, true) != null)
            {
                return DropboxInstallStatus.UserInstalled;
            }
            return DropboxInstallStatus.ShouldInstall;
        }
    }
}
