// Stand-in for the vendor's subscription service: reads the subscription from the local file named by the setting SubscriptionFile.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Utilities.Services.Wrappers.Network;
using Evritra.WelcomeApp.Shared.Model.Subscription;

namespace Evritra.WelcomeApp.Shared.Services
{
    public class SubscriptionManager
    {
        private static readonly SubscriptionManager instance = new SubscriptionManager();

        /// <summary>
        /// The subscription is a local file here, so the network agent is not needed.
        /// </summary>
        public static SubscriptionManager GetInstance(INetworkAgent networkAgent)
        {
            return instance;
        }

        /// <summary>
        /// key=value lines of the file ('#' starts a comment); null when the setting is unset, the
        /// file is missing or cannot be read. A relative path is taken from the program folder.
        /// </summary>
        public Task<PriroNiaSubscription> GetSubscriptionAsync(CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            string setting = ConfigurationAgent.GetInstance().GetStringSettingAsync("SubscriptionFile").Result;
            if (string.IsNullOrEmpty(setting))
            {
                return Task.FromResult<PriroNiaSubscription>(null);
            }
            string path = ConfigurationAgent.ResolvePath(setting);
            var subscription = new PriroNiaSubscription();
            try
            {
                if (!File.Exists(path))
                {
                    return Task.FromResult<PriroNiaSubscription>(null);
                }
                subscription.AppSettingList = ConfigurationAgent.ReadKeyValueLines(path);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Logger.Log(ex, "SubscriptionManager: cannot read {0}", path);
                return Task.FromResult<PriroNiaSubscription>(null);
            }
            return Task.FromResult(subscription);
        }
    }
}
