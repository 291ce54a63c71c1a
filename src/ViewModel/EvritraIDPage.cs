/*
 * Reports the sign-in state to the page and registers the next button so the page's register
 * requests are answered. When nobody is signed in and the page asks for the sign-in status, a
 * modal sign-in dialog opens.
 */
using System.Linq;
using Evritra.WelcomeApp.Shared.Services.SSO;
using Evritra.WelcomeApp.Shared.Services;
using Evritra.WelcomeApp.Shared.Services.Entitlement;
using Evritra.Modern.Utilities.Services.Logging;

namespace PriroNia.ViewModel
{
    public class EvritraIDPage : IPageBaseClass
    {
        public EvritraIDPage()
        {
            className = Constants.PAGES_NAME_EvritraIDPage;
            //use for next button
            lRegisterList.Add(Constants.CONTROLS_NAME_NEXTBUTTON);
        }
        /// <summary>
        /// If already signed in, the reply is alreadySignedIn with the user name. Otherwise a
        /// status callback opens the dialog: failure sends the last SSO error, success sends the
        /// user name, and closing sends nothing at all. Any other callback is sent back with its
        /// status and value unchanged and evt cleared.
        /// </summary>
        public override void OnClicked(InteractionProtocolInUI protocol)
        {
            protocol.evt = "";
            if (EvritraIDSSOEx.GetInstance().HasSignedIn() == true)
            {
                protocol.status = EvritraIDStatus.alreadySignedIn.ToString();
                protocol.value = EvritraIDSSOEx.GetInstance().GetUserName();
            }
            else if (protocol.callback == Constants.METHOD_NAME_LENOVOIDSTATUS)
            {
                LIDSignInDialog dialog = new LIDSignInDialog();
                dialog.ShowDialog();
                protocol.status = dialog.evritraIDStatus.ToString();
                if (dialog.evritraIDStatus == EvritraIDStatus.failed)
                {
                    protocol.value = EvritraIDSSOEx.GetInstance().GetSSOLastError();
                }
                else if (dialog.evritraIDStatus == EvritraIDStatus.success)
                {
                    protocol.value = EvritraIDSSOEx.GetInstance().GetUserName();
                }
                else if (dialog.evritraIDStatus == EvritraIDStatus.closed)
                {
                    // User closed the web interface. Return from this function.
                    return;
                }
            }
            Logger.Log(Logger.LogSeverity.Info, "LID signed in state: " + protocol.status + ", value:" + protocol.value);
            SendNotifyUIToJS(protocol);
        }
    }
}
