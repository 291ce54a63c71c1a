// Stand-in for the vendor's external (preload) settings: the gaming tag is the value GamingTag of
// the machine key HKLM\SOFTWARE\Evritra\EvritraFirstRunExperience, set on gaming machines.
using Evritra.WelcomeApp.Shared.Services.SSO;

namespace Evritra.WelcomeApp.Shared.Utilities
{
    public static class ExternalSettingRegistryHelper
    {
        /// <summary>True when the value exists (in the 64- or 32-bit view), whatever it holds.</summary>
        public static bool IsGamingTagExisted
        {
            get
            {
                return Registry.HKLM.X64.Get(RegistryFacts.AppKey, "GamingTag") != null
                    || Registry.HKLM.X86.Get(RegistryFacts.AppKey, "GamingTag") != null;
            }
        }
    }
}
