// Stand-in for the vendor's subscription model: the app settings a subscription carries.
using System.Collections.Generic;

namespace Evritra.WelcomeApp.Shared.Model.Subscription
{
    public class PriroNiaSubscription
    {
        public List<KeyValuePair<string, string>> AppSettingList { get; set; } = new List<KeyValuePair<string, string>>();
    }
}
