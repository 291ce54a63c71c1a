// Stand-in for the vendor's sign-in (SSO) service: the sign-in page address comes from the
// setting SignInUri; the signed-in user handed over by the sign-in page is kept under
// HKCU\SOFTWARE\Evritra\EvritraFirstRunExperience\SSO, so it is still signed in at the next start.
using System;
using Evritra.WelcomeApp.Shared.Utilities;

namespace Evritra.WelcomeApp.Shared.Services.SSO
{
    public class EvritraIDSSOEx
    {
        private const string UserKey = RegistryFacts.AppKey + @"\SSO";
        private static readonly EvritraIDSSOEx instance = new EvritraIDSSOEx();
        private string lastError = string.Empty;

        public static EvritraIDSSOEx GetInstance()
        {
            return instance;
        }

        /// <summary>The sign-in page address (setting SignInUri); "" when unset.</summary>
        public string GetUri()
        {
            string uri = ConfigurationAgent.GetInstance().GetStringSettingAsync("SignInUri").Result;
            if (string.IsNullOrEmpty(uri))
            {
                lastError = "The sign-in address (setting SignInUri) is not set.";
                return string.Empty;
            }
            return uri;
        }

        /// <summary>Keeps the user the sign-in page handed over; a missing token is an error.</summary>
        public void SharedAuthority(string uad, string token, string userName, string deviceId)
        {
            if (string.IsNullOrEmpty(token))
            {
                lastError = "The sign-in page gave no token.";
                return;
            }
            bool saved = Registry.HCUR.Set(UserKey, "Uad", uad ?? string.Empty)
                && Registry.HCUR.Set(UserKey, "UserName", userName ?? string.Empty)
                && Registry.HCUR.Set(UserKey, "DeviceId", deviceId ?? string.Empty)
                && Registry.HCUR.Delete(UserKey, "FirstName")
                && Registry.HCUR.Delete(UserKey, "LastName")
                && Registry.HCUR.Set(UserKey, "Token", token);
            lastError = saved ? string.Empty : "The signed-in user could not be saved in the registry.";
        }

        public bool HasSignedIn()
        {
            return !string.IsNullOrEmpty(Registry.HCUR.GetStr(UserKey, "Token"));
        }

        public string GetUserName()
        {
            return Registry.HCUR.GetStr(UserKey, "UserName") ?? string.Empty;
        }

        /// <summary>The FirstName value if kept, else the user name up to its first space.</summary>
        public string GetFirstName()
        {
            string first = Registry.HCUR.GetStr(UserKey, "FirstName");
            if (first != null)
            {
                return first;
            }
            string name = GetUserName().Trim();
            int space = name.IndexOf(' ');
            return space < 0 ? name : name.Substring(0, space);
        }

        /// <summary>The LastName value if kept, else the user name after its first space.</summary>
        public string GetLastName()
        {
            string last = Registry.HCUR.GetStr(UserKey, "LastName");
            if (last != null)
            {
                return last;
            }
            string name = GetUserName().Trim();
            int space = name.IndexOf(' ');
            return space < 0 ? string.Empty : name.Substring(space + 1).Trim();
        }

        public string GetSSOLastError()
        {
            return lastError;
        }
    }
}
