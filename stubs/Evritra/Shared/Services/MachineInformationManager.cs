// Stand-in for the vendor's machine information service: serial number, machine type model (MTM)
// and family read from the BIOS key Windows keeps, HKLM\HARDWARE\DESCRIPTION\System\BIOS.
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;
using Evritra.WelcomeApp.Shared.Services.SSO;

namespace Evritra.Modern.CoreTypes.Contracts.SystemInformation
{
    public class MachineInformation
    {
        public string SerialNumber { get; set; }
        public string MTM { get; set; }
        public string Family { get; set; }
    }
}

namespace Evritra.WelcomeApp.Shared.Services
{
    public class MachineInformationManager
    {
        internal const string BiosKey = @"HARDWARE\DESCRIPTION\System\BIOS";
        private static readonly MachineInformationManager instance = new MachineInformationManager();

        public static MachineInformationManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// SystemProductName holds the MTM and SystemFamily the family. Windows keeps no serial
        /// number in this key, so the serial is read from its SystemSerialNumber value (a missing
        /// value gives null).
        /// </summary>
        public Task<MachineInformation> GetMachineInformationAsync(CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            return Task.FromResult(new MachineInformation
            {
                SerialNumber = GetSerialNumber(),
                MTM = Registry.HKLM.GetStr(BiosKey, "SystemProductName"),
                Family = Registry.HKLM.GetStr(BiosKey, "SystemFamily"),
            });
        }

        internal static string GetSerialNumber()
        {
            return Registry.HKLM.GetStr(BiosKey, "SystemSerialNumber");
        }
    }
}
