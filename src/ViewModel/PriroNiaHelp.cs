using System;
using System.Linq;
using System.Threading.Tasks;
using Evritra.WelcomeApp.Shared.Services;
using Windows.ApplicationModel.Resources.Core;
using Evritra.WelcomeApp.Shared.Services.SSO;
using Evritra.WelcomeApp.Shared.Help;
using Evritra.Modern.Utilities.Services.NetworkConnectivity;
using PriroNia.Utilities;

namespace PriroNia.ViewModel
{
    /// <summary>
    /// Helper class like Tool
    /// Add a new value:
    /// 1)--------------------for modern version---------------
    ///      ConfigurationAgent.GetInstance().GetStringSettingAsync(keyName)
    ///      return string value
    ///      if(value.Equals("false")) return false.
    /// 2)--------------------for AD version--------------------
    ///      read the policy value from the registry
    ///      return value > 0 ? 1 : 2, and 0 when the value is not set.
    /// </summary>
    public class PriroNiaHelp
    {      
        /// <summary>
        /// get policy, true is default
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns>the value of feature key</returns>
        public static async Task<bool> GetPageEnableValue(string keyName)
        {
           
                // Any value other than exactly "false" (case-sensitive), including empty, means
                // enabled.
                bool bEnable = true;
                if ((await ConfigurationAgent.GetInstance().GetStringSettingAsync(keyName)).Equals("false"))
                {
                    bEnable = false;
                }
                return bEnable;           
        }

        /// <summary>
        /// return nullable value
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static async Task<bool?> GetPageEnableNullableValue(string keyName)
        {
            // Tri-state: "false" gives false, empty gives null (not set), anything else gives
            // true. A null setting would throw on Equals.
            bool? bEnable = true;
            string sPolicyValue = await ConfigurationAgent.GetInstance().GetStringSettingAsync(keyName);
            if (sPolicyValue.Equals("false"))
            {
                bEnable = false;
            }
            else if (sPolicyValue.Equals(string.Empty))
            {
                bEnable = null;
            }
            return bEnable;
        }

        /// <summary>
        /// Ad uses this function to query policy.
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static int GetPageEnableValueFromADPolicy(string keyName)
        {
            try
            {
                // The value is read from HKLM under the machine policy key.
                object obj = Registry.HKLM.Get(@"SOFTWARE\Policies\Evritra\EvritraFirstRunExperience", keyName);
                if (obj != null)
                {
                    // Returns 1 for a positive value, 2 for zero or negative, and 0 when the value
                    // is absent or unreadable.
                    if (Convert.ToInt32(obj) > 0)
                    {
                       return  (int)ADPolicyStatus.Enabled;
                    }
                    else
                    {
                        return (int)ADPolicyStatus.Disabled;
                    }
                }
            }
            catch
            {
            }
            return (int)ADPolicyStatus.NotConfig;
        }
    }

}
