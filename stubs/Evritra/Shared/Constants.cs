// Stand-in for the vendor's shared constants: the app's event log source and log, and the folders
// of the battery-gauge package (64-bit Windows keeps it under %ProgramFiles(x86)%, 32-bit Windows
// under %ProgramFiles%).
using System.IO;

namespace Evritra.WelcomeApp.Shared
{
    public static class Constants
    {
        public const string EventSourceName = "PriroNia";
        public const string EventLogName = "Application";

        /// <summary>Both end in a path separator: callers append the file name directly.</summary>
        public static readonly string EvritraBatteryGaugePackagePath64 =
            Path.Combine("%ProgramFiles(x86)%", "Evritra", "BatteryGauge") + Path.DirectorySeparatorChar;
        public static readonly string EvritraBatteryGaugePackagePath32 =
            Path.Combine("%ProgramFiles%", "Evritra", "BatteryGauge") + Path.DirectorySeparatorChar;
    }
}
