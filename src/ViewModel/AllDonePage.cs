/*
 * Answers a click from the all-done page by reporting the user's entitlement back to the page. The
 * work runs on a pool thread. In debug mode the entitlement is read from a debug flag; otherwise
 * the code blocks on the async entitlement query. The result is written into the protocol status
 * as "True" or "False" and sent back with an empty value.
 */
using System.Threading.Tasks;
using Evritra.WelcomeApp.Shared.Services.SSO;
using Evritra.WelcomeApp.Shared.Services;
using Evritra.WelcomeApp.Shared.Services.Entitlement;

namespace PriroNia.ViewModel
{
    public class AllDonePage : IPageBaseClass
    {
        public AllDonePage()
        {
            className = Constants.PAGES_NAME_ALLDONEPAGE;
        }
        public override void OnClicked(InteractionProtocolInUI protocol)
        {
            Task.Run(() =>
            {
                protocol.evt = "";
                bool entitled = false;
                if (ConfigurationAgent.OnDebug == true)
                {
                    entitled = Evritra.WelcomeApp.Shared.Services.ModernPreloadAgent.GetInstance().IsEntitledOnDebug;
                }
                else
                {
                    // .Result blocks until the query finishes, but only this pool thread waits
                    // because the body runs inside Task.Run.
                    entitled = Evritra.WelcomeApp.Shared.Services.ModernPreloadAgent.GetInstance().IsEntitledAsync().Result;
                }

                protocol.status = entitled.ToString();
                protocol.value = "";
                Evritra.Modern.Utilities.Services.Logging.Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info,
                    "AllDonePage Modern Preload IsEntitled status: " + protocol.status + ", value:" + protocol.value);
                SendNotifyUIToJS(protocol);
            });
        }
    }
}
