/*
 * Derives language codes for the current UI culture. One method gives a short language name, with
 * special cases for Chinese, Serbian and Brazilian Portuguese; the other gives a language_REGION
 * string. When the region cannot be read from the culture, a lazily built table maps culture names
 * to fixed language_REGION values, and en_US is the final fallback.
 */
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace PriroNia.Utilities
{
    public class LanguageAndRegion
    {
        #region [Region Country Dictionary]
        /// <summary>
        /// Built on the first read of RegionNames and reused afterwards; keys are compared exactly,
        /// so "pt-BR" and "pt" map differently.
        /// </summary>
        private static volatile Dictionary<string, string> s_RegionNames;
        private static Dictionary<string, string> RegionNames    //store all the country name(em-us) to region (US) 
        {
            get
            {
                if (s_RegionNames == null)
                {
                    s_RegionNames = new Dictionary<string, string>()
                    {
                        { "zh-Hans", "zh_CN" },
                        { "zh-Hant", "zh_Hant" },
                        { "nn", "no_NO" },
                        { "nb", "no_NO" },
                        { "da", "da_DK" },
                        { "de", "de_DE" },
                        { "fr", "fr_FR" },
                        { "it", "it_IT" },
                        { "ja", "ja_JP" },
                        { "ko", "ko_KR" },
                        { "no", "no_NO" },
                        { "nl", "nl_NL" },
                        { "fi", "fi_FI" },
                        { "es", "es_ES" },
                        { "pt", "pt_PT" },
                        { "sv", "sv_SE" },
                        { "pt-BR", "pt_BR" },
                        { "ru","ru_RU" }
                    };
                }
                return s_RegionNames;
            }
        }
        #endregion
        /// <summary>
        /// A non-empty str replaces the UI culture; its CultureInfo is created before the try, so
        /// an unknown name throws to the caller. For example "pt-BR" gives "pt-BR", "pt-PT" gives
        /// "pt", and any Serbian culture gives "sr-Latn".
        /// </summary>
        public static string GetCurrentLangName(string str = null)
        {
            CultureInfo currentCultrureInfo = Thread.CurrentThread.CurrentUICulture;
            if (!string.IsNullOrEmpty(str))
            {
                currentCultrureInfo = new CultureInfo(str);
            }

            try
            {
                switch (currentCultrureInfo.TwoLetterISOLanguageName)
                {
                    case "zh":
                        return currentCultrureInfo.Parent.Parent.Name;  //return zh-Hans / zh-Hant
                    case "sr":
                        return "sr-Latn";
                    default:
                        if(currentCultrureInfo.Name.Contains("pt-BR"))
                        {
                            return "pt-BR";
                        }
                        break;
                }
            }
            catch
            {
                // ignored.
            }
            return currentCultrureInfo.TwoLetterISOLanguageName;
        }

        public static string GetCurrentLangWithRegion()     //convert em-us to en_US
        {
            CultureInfo _currentCI = Thread.CurrentThread.CurrentUICulture;

            string strRegion = "en_US";
            try
            {
                // For a specific culture such as "en-GB" this yields "en_GB"; if the RegionInfo
                // constructor throws, as it can for a neutral name, the table below is searched.
                RegionInfo regionInfo = new RegionInfo(_currentCI.Name);
                strRegion = _currentCI.TwoLetterISOLanguageName + "_" + regionInfo.TwoLetterISORegionName;
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Warning, "can not get the region name from the country name " + _currentCI.Name + ", error info: " + e.Message);
                try
                {
                    // Matches the whole culture name, so "de" becomes "de_DE", while a name
                    // missing from the table keeps "en_US".
                    foreach (var dickey in RegionNames)   //search the country name from the Diction of RegionNames.
                    {
                        if (_currentCI.Name == dickey.Key)
                        {
                            strRegion = dickey.Value;
                        }
                    }
                }
                catch (Exception exception)
                {
                    Logger.Log(Logger.LogSeverity.Warning, "can not find the region in country list, name: " + _currentCI.Name + ", error info: " + exception.Message);
                }
            }

            // Converts zh_TW, which only the RegionInfo path can produce, to zh_HANT.
            if (strRegion == "zh_TW")
            {
                strRegion = "zh_HANT";
            }

            return strRegion;
        }
    }
}
