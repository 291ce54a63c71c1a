/*
 * Builds the JSON messages that C# sends to the page for special events, each addressed to the
 * FrontEndEventHandler callback on the PriroNia page.
 */
using Newtonsoft.Json;
using System;

namespace PriroNia.ViewModel
{
    public class GenerateSpecialEvent
    {
        static public string pageName = "PriroNia";
        static public string callbackName = "FrontEndEventHandler";
        /// <summary>
        /// value carries the member's number, so the order fixes what the page receives: Success 0,
        /// NetworkDisconnect 1, OnlyRunOnEvritraDevice 2, ResumeFREHint 3, BatteryGaugeNotInstalled
        /// 4.
        /// </summary>
        public enum SpecialEventName
        {
            Success = 0,
            NetworkDisconnect,
            OnlyRunOnEvritraDevice,          
            ResumeFREHint,
            BatteryGaugeNotInstalled,
        }

        private static string GetProtocolStr(SpecialEventName evt)
        {
            try
            {
                // evt holds the member name and value its number as text, e.g. NetworkDisconnect
                // gives evt NetworkDisconnect and value 1.
                InteractionProtocolInUI protocol = new InteractionProtocolInUI
                {
                    callback = callbackName,
                    page = pageName,
                    evt = evt.ToString(),
                    value = ((int)evt).ToString()
                };
                return JsonConvert.SerializeObject(protocol);
            }
            catch (Exception)
            {
            }
            // Serialization errors are swallowed and give an empty string.
            return string.Empty;
        }

        public static string GetNetWorkDisconnectProtocolStr()
        {
            return GetProtocolStr(SpecialEventName.NetworkDisconnect);
        }

        public static string GetOnlyRunEvritraProtocolStr()
        {
            return GetProtocolStr(SpecialEventName.OnlyRunOnEvritraDevice);
        }

        public static string GetWindowsClosedProtocolStr()
        {
            // The window-closed message carries the ResumeFREHint event.
            return GetProtocolStr(SpecialEventName.ResumeFREHint); 
        }

        public static string GetBatteryGaugeNoInstalledProtocolStr()
        {
            return GetProtocolStr(SpecialEventName.BatteryGaugeNotInstalled);
        }
    }
}
