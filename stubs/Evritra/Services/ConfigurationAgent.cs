// Stand-in for the vendor's configuration service: key=value lines of the plain file
// PriroNia.settings beside the program ('#' starts a comment); a missing key gives "".
using System;
using System.Collections.Generic;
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
                foreach (var setting in ReadKeyValueLines(SettingsFilePath))
                {
                    if (setting.Key == key)
                    {
                        value = setting.Value;
                    }
                }
            }
            return Task.FromResult(value);
        }

        /// <summary>The key=value lines of a file, in order; '#' starts a comment.</summary>
        internal static List<KeyValuePair<string, string>> ReadKeyValueLines(string path)
        {
            var pairs = new List<KeyValuePair<string, string>>();
            foreach (var line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                if (!line.TrimStart().StartsWith("#") && split > 0)
                {
                    pairs.Add(new KeyValuePair<string, string>(line.Substring(0, split).Trim(), line.Substring(split + 1).Trim()));
                }
            }
            return pairs;
        }

        /// <summary>
        /// A path from a setting: %VARIABLES% expanded, a relative path taken from the program folder.
        /// </summary>
        internal static string ResolvePath(string value)
        {
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Environment.ExpandEnvironmentVariables(value)));
        }
    }
}
