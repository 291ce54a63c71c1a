// Stand-in for the vendor's configuration service: key=value lines of the plain file
// PriroNia.settings beside the program ('#' starts a comment); a missing key gives "".
using System;
using System.IO;
using System.Threading.Tasks;

namespace Evritra.WelcomeApp.Shared.Services
{
    public class ConfigurationAgent
    {
        private static readonly ConfigurationAgent instance = new ConfigurationAgent();

        public static bool OnDebug { get; set; }

        public static string SettingsFilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PriroNia.settings"); }
        }

        public static ConfigurationAgent GetInstance()
        {
            return instance;
        }

        public Task<string> GetStringSettingAsync(string key)
        {
            string value = string.Empty;
            if (File.Exists(SettingsFilePath))
            {
                foreach (var line in File.ReadAllLines(SettingsFilePath))
                {
                    int split = line.IndexOf('=');
                    if (!line.TrimStart().StartsWith("#") && split > 0 && line.Substring(0, split).Trim() == key)
                    {
                        value = line.Substring(split + 1).Trim();
                    }
                }
            }
            return Task.FromResult(value);
        }
    }
}
