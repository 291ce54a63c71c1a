// Stand-in for the vendor's metrics client: while metrics are enabled, each event is appended as
// one line "time<TAB>event<TAB>{fields as JSON}" to the local file
// <LocalApplicationData>/PriroNia/metrics.log (the metrics server cannot be had).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Evritra.WelcomeApp.Shared.Metric_Collection
{
    /// <summary>Metric type names; the member names are the strings the page sends.</summary>
    public enum MetricsName
    {
        LaunchMethodAppPageView,
        LaunchMethodAppItemValue,
        LaunchMethodLogError,
        AppPageViewed,
        AppItemValueSelected,
        AppLogError
    }

    /// <summary>Dropbox event names, posted by name as error codes.</summary>
    public enum MetricsEventDefinition
    {
        DropboxInstallSuccess,
        DropboxInstallFailed,
        DropboxDownloadFailed,
        SystemUpdatePluginFailedResponse,
        DropboxStartToDownload
    }

    public class MetricsFactory
    {
        /// <summary>Migration assistant events, posted by number as error codes.</summary>
        public enum LFREError
        {
            FailedToDownloadLMA,
            FailedToInstallLMA,
            SuccessInstallLMA,
            FailedToReceiveDMResponse
        }

        private static readonly MetricsFactory instance = new MetricsFactory();
        private readonly object sync = new object();
        private bool enabled;

        public static MetricsFactory GetInstance()
        {
            return instance;
        }

        public static string MetricsFilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PriroNia", "metrics.log");
            }
        }

        public void SetMetricsEnabled(bool enable)
        {
            enabled = enable;
        }

        public bool PostAppPageViewEventEx(string type, string name, string timeSinceOobe, string context)
        {
            return Post("AppPageView", new Dictionary<string, object>
            {
                { "type", type }, { "name", name }, { "timeSinceOobe", timeSinceOobe }, { "context", context }
            });
        }

        public bool PostAppItemValueEventEx(string type, string page, string name, string value)
        {
            return Post("AppItemValue", new Dictionary<string, object>
            {
                { "type", type }, { "page", page }, { "name", name }, { "value", value }
            });
        }

        /// <summary>
        /// Records an error-channel event (errors and successes alike). isFatal marks an error
        /// that ends the app's work; every caller in the app passes or defaults to false.
        /// </summary>
        public bool PostLogErrorEvent(string errorCode, string message, bool isFatal = false)
        {
            return Post("LogError", new Dictionary<string, object>
            {
                { "errorCode", errorCode }, { "message", message }, { "isFatal", isFatal }
            });
        }

        /// <summary>
        /// Records the metrics opt-in choice. closedOnWelcomePage is true when the window was
        /// closed on the welcome page (the choice was not confirmed with Next).
        /// </summary>
        public bool PostMetricsOptEventEx(bool closedOnWelcomePage = false)
        {
            return Post("MetricsOpt", new Dictionary<string, object>
            {
                { "optIn", enabled }, { "closedOnWelcomePage", closedOnWelcomePage }
            });
        }

        /// <summary>Appends one event line; false when metrics are disabled or the file cannot be written.</summary>
        internal bool Post(string eventName, IDictionary<string, object> fields)
        {
            if (!enabled)
            {
                return false;
            }
            string line = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz") + "\t" + eventName + "\t"
                + JsonConvert.SerializeObject(fields, Formatting.None);
            try
            {
                lock (sync)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(MetricsFilePath));
                    File.AppendAllText(MetricsFilePath, line + Environment.NewLine);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
