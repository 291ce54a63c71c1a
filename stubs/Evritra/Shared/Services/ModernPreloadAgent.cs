// Stand-in for the vendor's preload/entitlement service: the machine's serial number, and an
// entitlement check that stays in force (never entitled; no setting passes it).
using System.Threading.Tasks;

namespace Evritra.WelcomeApp.Shared.Services
{
    public class ModernPreloadAgent
    {
        private static readonly ModernPreloadAgent instance = new ModernPreloadAgent();

        public static ModernPreloadAgent GetInstance()
        {
            return instance;
        }

        /// <summary>The BIOS serial number ("" when the machine has none recorded).</summary>
        public Task<string> GetSerialNumberAsync()
        {
            return Task.FromResult(MachineInformationManager.GetSerialNumber() ?? string.Empty);
        }

        public Task<bool> IsEntitledAsync()
        {
            return Task.FromResult(false);
        }

        public bool IsEntitledOnDebug
        {
            get { return false; }
        }
    }
}
