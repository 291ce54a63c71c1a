/*
 * Describes shortcut entries with a default link, per-region links and an icon file name, and
 * keeps a fixed set of four entries that are looked up by app id. Link choice depends on the
 * current region from AppManager. For one entry the link is built from that region, and the entry
 * is withheld for regions outside a fixed list.
 */
using Evritra.WelcomeApp.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriroNia.Utilities
{
    public class WebLink
    {
        public string strIconName = string.Empty;
        public string strAppName = string.Empty;
        public string strAppID = string.Empty;
        public string strDefaultLink = string.Empty;
        public Dictionary<string, string> countryLinkList = new Dictionary<string, string>();
        /// <summary>
        /// Returns the link whose key equals the current region exactly, else the default; an empty
        /// table, a missing key or any exception falls back to the default.
        /// </summary>
        public string GetLink()
        {
            try
            {
                if (countryLinkList.Count > 0)
                {
                    string key = AppManager.CurrentRegion;
                    if (countryLinkList.ContainsKey(key))
                    {
                        return countryLinkList[key];
                    }
                }
            }
            catch
            {

            }

            return strDefaultLink;
        }

        public string GetIconPath()
        {
            if (!string.IsNullOrEmpty(strIconName))
            {
                string strIconRelativePath = @"Assets\html\assets\images\shortcut\";
                // The path is built from the process working directory, not the executable's
                // folder, so it changes whenever the working directory does.
                return Environment.CurrentDirectory + "\\" + strIconRelativePath + strIconName;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public class WebLinkApps
    {
        public WebLink amazonApp = new WebLink();
        public WebLink youtubeApp = new WebLink();
        public WebLink messenger = new WebLink();
        public WebLink alexaApp = new WebLink();
        public WebLinkApps()
        {
            amazonApp.strAppID = "BE7237D9-4AB0-46A4-A522-6E022390FAB5";
            amazonApp.strAppName = "Amazon Assistant";
            amazonApp.strIconName = "Amazon.ico";
            amazonApp.strDefaultLink = "https://www.amazon.com/gp/BIT/ref=bit_v2?tagbase=vantage1";

            youtubeApp.strAppID = "DEAD1C72-6025-41C7-9E0F-6087772D80F9";
            youtubeApp.strAppName = "YouTube";
            youtubeApp.strDefaultLink = "https://www.youtube.com";
            youtubeApp.strIconName = "yt_icon_rgb.ico";

            messenger.strAppID = "25F0DB58-57D9-4DCB-B938-11D205B812AA";
            messenger.strAppName = "Messenger";
            messenger.strDefaultLink = "https://shortlink.example/messenger-welcome";
            messenger.strIconName = "Messenger.ico";

            alexaApp.strAppID = "67CC05D3-1EA9-4E2D-B574-9F1140DC75BD";
            alexaApp.strAppName = "Alexa for PC";
            alexaApp.strIconName = "Alexa.ico";
        }

        /// <summary>
        /// Ids are compared with case-sensitive string equality, so a lowercase form of a stored
        /// id, or null, matches nothing and returns null.
        /// </summary>
        public WebLink GetWebLink(string appid)
        {
            if (amazonApp.strAppID.Equals(appid))
            {
                return amazonApp;
            }
            else if (messenger.strAppID.Equals(appid))
            {
                return messenger;
            }
            else if (youtubeApp.strAppID.Equals(appid))
            {
                return youtubeApp;
            }
            else if (alexaApp.strAppID.Equals(appid))
            {
                return GetAlexaWebLinkByRegion();
            }
            return null;
        }

        /// <summary>
        /// Its entry has no link until this runs; for example region "GB" is lowercased to "gb" and
        /// written as "uk" in the store link, while "br" returns null. The link is stored on the
        /// shared entry, so it keeps the last region written.
        /// </summary>
        private WebLink GetAlexaWebLinkByRegion()
        {
            string currentRegion = AppManager.CurrentRegion.ToLower();

            if (new[] { "de", "jp", "gb", "us", "ie", "at", "ca", "it", "es", "fr", "au", "nz", "in" }.Contains(currentRegion))
            {
                string transformedRegion = (currentRegion == "gb") ? "uk" : currentRegion;
                alexaApp.strDefaultLink = "ms-windows-store://pdp?productId=9N12Z3CCTCNZ&cid=evritra-affiliate-" + transformedRegion + "-welcome2";
            }
            else
            {
                return null;
            }

            return alexaApp;
        }
    }
}
