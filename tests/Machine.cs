using System.IO;
using Evritra.WelcomeApp.Shared.Metric_Collection;
using Evritra.WelcomeApp.Shared.Services;

namespace PriroNia.Tests
{
    /// <summary>Sets up the facts the stand-ins read and reads back what they record.</summary>
    public static class Machine
    {
        /// <summary>Replaces PriroNia.settings beside the program with these key=value lines.</summary>
        public static void Settings(params string[] lines)
        {
            File.WriteAllLines(ConfigurationAgent.SettingsFilePath, lines);
        }

        public static string[] MetricsLines()
        {
            return File.Exists(MetricsFactory.MetricsFilePath) ? File.ReadAllLines(MetricsFactory.MetricsFilePath) : new string[0];
        }
    }
}
