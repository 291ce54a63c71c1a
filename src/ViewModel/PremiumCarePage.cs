/*
 * Handles clicks from the premium care page. The buy-now callback opens a warranty lookup address
 * built from the device serial number.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using Evritra.Modern.Utilities.Services.Logging;
using Windows.Web.Http;
using System.Threading.Tasks;
using Evritra.WelcomeApp.Shared.Services;

namespace PriroNia.ViewModel
{
    public class PremiumCarePage : IPageBaseClass
    {
        public PremiumCarePage()
        {
            className = Constants.PAGES_NAME_PREMIUMCAREPAGE;
        }

        private string GenerateWarrantyLink()
        {
            Task<string> getSNTask =  ModernPreloadAgent.GetInstance().GetSerialNumberAsync();
            Task.Run(async () => { return await getSNTask; });
            string warrantyLink = "";
            // Result blocks the calling thread until the serial number has been read.
            string sn = getSNTask.Result;
            
            // With no serial number the link stays empty, and onCheckAndExploreButtonClicked opens
            // nothing.
            if (!string.IsNullOrEmpty(sn))
            {
                warrantyLink = string.Format("https://support.vendor.example/warrantylookup?sn={0}&upgrade&cid=all:apps:bbvxcy&utm_source=PriroNia&utm_medium=Text_Link&utm_campaign=Warranty", sn);
            }
            return warrantyLink;
        }

        private void onCheckAndExploreButtonClicked()
        {
            var url = GenerateWarrantyLink();
            if (url != "")
            {
                // Process.Start with an address opens it in the default browser.
                System.Diagnostics.Process.Start(url);
            }
        }

        public override void OnClicked(InteractionProtocolInUI protocol)
        {
            // Only the buy-now callback is handled; other callbacks are ignored.
            if (protocol.callback == Constants.METHOD_NAME_PREMIUMCARE_BUYNOW)
            {
                onCheckAndExploreButtonClicked();
            }
        }
    }
}
