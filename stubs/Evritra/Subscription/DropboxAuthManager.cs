// Stand-in for the vendor's Dropbox credentials service: the value configured under the setting Dropbox.<name>.
namespace Evritra.WelcomeApp.Shared.Services
{
    public class DropboxAuthManager
    {
        public static DropboxAuthManager Instance { get; } = new DropboxAuthManager();

        /// <summary>
        /// The setting Dropbox.&lt;name&gt; (for example Dropbox.AppKey); "" when unset.
        /// </summary>
        public string GetAppKeyAndSecret(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }
            return ConfigurationAgent.GetInstance().GetStringSettingAsync("Dropbox." + name).Result;
        }
    }
}
