/*
 * Reports internet reachability changes through NetworkChanged. On load the form subscribes to the
 * static system network-status event, turns each notification into a flag that is true only with
 * full internet access, and posts it to the form's thread.
 */
using System;
using Evritra.Modern.Utilities.Services.Logging;
using Windows.Networking.Connectivity;
using System.Windows.Forms;
namespace PriroNia.UI
{
    public class BaseForm : Form
    {
        public event EventHandler<bool> NetworkChanged;
        public BaseForm()
        {
            Load += BaseForm_Load;
        }

        private void BaseForm_Load(object sender, EventArgs e)
        {//for network status changed
            NetworkInformation.NetworkStatusChanged += new NetworkStatusChangedEventHandler(NetworkInformation_NetworkStatusChanged);
        }

        protected override void Dispose(bool disposing)
        {
            // Removal is needed because the static event would otherwise keep calling into the
            // disposed form.
            NetworkInformation.NetworkStatusChanged -= NetworkInformation_NetworkStatusChanged;
            base.Dispose(disposing);
        }
       
        private void NetworkInformation_NetworkStatusChanged(object sender)
        {
            bool isNetworkAvailable = false;
            try
            {
                ConnectionProfile connprofile = NetworkInformation.GetInternetConnectionProfile();
                if (null != connprofile && (NetworkConnectivityLevel.InternetAccess == connprofile.GetNetworkConnectivityLevel()))
                {
                    isNetworkAvailable = true;
                }
                // Posting keeps listeners on the UI thread; a failed post, such as before the
                // handle exists, is logged.
                this.BeginInvoke(new MethodInvoker(()=> 
                {
                    NetworkChanged?.Invoke(this, isNetworkAvailable);
                }));
               
            }
            catch(Exception e) 
            {
                Logger.Log(Logger.LogSeverity.Warning, "Error in NetworkInformation_NetworkStatusChanged:" + e.Message);
            }

        }
    }

}
