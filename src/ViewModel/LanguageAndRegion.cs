/*
 * Derives language tags from the calling thread's UI culture. GetCurrentLangName returns a short
 * language code, adding the script for Chinese and Serbian and special-casing Brazilian
 * Portuguese. GetCurrentLangWithRegion returns a language_REGION code. It falls back to a fixed
 * table when the culture names no region, and to en_US when neither works.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Evritra.Modern.Utilities.Services.Logging;
using Constants = PriroNia.Constants;

namespace PriroNia.ViewModel
{
    /// <summary>
    /// This Class use for get country language and region
    /// </summary>
    public class LanguageAndRegion
    {
        /// <summary>
        /// get language and region from country
        /// </summary>
        /// <returns>country:language_region</returns>
        private static volatile Dictionary<string, string> s_RegionNames;
        private static Dictionary<string, string> RegionNames
        {
            get
            {
                if (s_RegionNames == null)
                {
                    // Built lazily on first read. Two threads racing here can each build a
                    // dictionary with the same entries.
                    s_RegionNames = new Dictionary<string, string>
                    {
                        {"zh-Hans", "zh_CN"},
                        {"zh-Hant", "zh_Hant"},
                        {"nn", "no_NO"},
                        {"nb", "no_NO"},
                        {"da", "da_DK"},
                        {"de", "de_DE"},
                        {"fr", "fr_FR"},
                        {"it", "it_IT"},
                        {"ja", "ja_JP"},
                        {"ko", "ko_KR"},
                        {"no", "no_NO"},
                        {"nl", "nl_NL"},
                        {"fi", "fi_FI"},
                        {"es", "es_ES"},
                        {"pt", "pt_PT"},
                        {"sv", "sv_SE"},
                        {"pt-BR", "pt_BR"},
                        {"ru", "ru_RU"}
                    };
                }
                return s_RegionNames;
            }
        }
        /// <summary>
        /// An optional culture name replaces the thread culture. The CultureInfo constructor sits
        /// outside the try, so a name .NET does not recognise throws to the caller.
        /// </summary>
        public static string GetCurrentLangName(string str=null)
        {
            var culture = Thread.CurrentThread.CurrentUICulture;
            if (!string.IsNullOrEmpty(str))
            {
                culture = new CultureInfo(str);
            }
            try
            {
                if (culture.TwoLetterISOLanguageName == "zh" || culture.TwoLetterISOLanguageName == "sr")
                {
                    // imcode: zh, zh-hans, zh-hant
                    //get the specific language name
                    var language = new Windows.Globalization.Language(culture.Name);
                    // Example: zh-CN gives "zh-" plus the Windows script subtag, such as zh-Hans.
                    // If the Windows lookup throws, the empty catch falls through to the bare
                    // two-letter code.
                    return culture.TwoLetterISOLanguageName + "-" + language.Script;
                }
                // This is a substring test, so any culture name containing pt-BR returns pt-BR;
                // other Portuguese cultures return pt.
                if ((culture.Name).IndexOf("pt-BR") != -1)
                    return "pt-BR";
            }
            catch
            {
            }
            return culture.TwoLetterISOLanguageName;
        }

        public static string GetCurrentLangWithRegion()
        {
            var culture = Thread.CurrentThread.CurrentUICulture;
            var tempRegion = @"en_US";
            try
            {
                //get the region from the country formant: en-US
                var ri = new RegionInfo(culture.Name);
                // Example: en-GB gives en_GB. A neutral culture such as fr has no region, so
                // RegionInfo throws and the table below is used instead.
                tempRegion = culture.TwoLetterISOLanguageName + "_" + ri.TwoLetterISORegionName;
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "can not get the region name from the country name " + culture.Name + ", error info: " + ex.Message);
                try
                {
                    //look up from the list 
                    foreach (var item in RegionNames)
                    {
                        // The loop does not stop at a match, but keys are unique, so at most one
                        // entry applies. Example: nb gives no_NO, while a culture missing from the
                        // table keeps en_US.
                        if (culture.Name == item.Key)
                        {
                            tempRegion = item.Value;
                        }
                    }

                }
                catch (Exception ex1)
                {
                    Logger.Log(Logger.LogSeverity.Error, "can not find the region in country list, name: " + culture.Name + ", error info: " + ex1.Message);
                }
            }

            // This renames only the zh_TW result from RegionInfo. The table's zh-Hant entry yields
            // zh_Hant, with different casing.
            if (tempRegion == "zh_TW")
                tempRegion = "zh_HANT";
            //the last result
            return tempRegion;
        }
    }

}
