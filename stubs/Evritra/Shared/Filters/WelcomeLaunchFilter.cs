// Stand-in for the vendor's launch filter: whether the welcome app may start, decided from the
// facts the app already uses (an Evritra machine; the WelcomePage machine policy).
using System.Threading.Tasks;
using Evritra.WelcomeApp.Shared.Services.SSO;
using Evritra.WelcomeApp.Shared.Utilities;

namespace Evritra.WelcomeApp.Shared.Filters
{
    public enum BlockReason
    {
        None = 0,
        NotEvritraMachine = 1,
        DisabledByPolicy = 2
    }

    public interface ILaunchFilter
    {
        Task<BlockReason> ExecuteAsync();
    }

    public class WelcomeLaunchFilter : ILaunchFilter
    {
        private const string PolicyKey = @"SOFTWARE\Policies\Evritra\EvritraFirstRunExperience";

        public Task<BlockReason> ExecuteAsync()
        {
            return Task.Run(() =>
            {
                if (!AppManager.CheckIsEvritraMachine())
                {
                    return BlockReason.NotEvritraMachine;
                }
                // Same reading as the app's page policy: a value of zero or less disables the page.
                object policy = Registry.HKLM.Get(PolicyKey, "WelcomePage");
                int value;
                if (policy != null && int.TryParse(policy.ToString(), out value) && value <= 0)
                {
                    return BlockReason.DisabledByPolicy;
                }
                return BlockReason.None;
            });
        }
    }
}
