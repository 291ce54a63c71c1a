/*
 * Handles page clicks for warranty shortcuts and the battery gauge toolbar, and defines the
 * region-aware link holders WebLink and WebLinkApps. VantagePage parses the warranty click's JSON,
 * builds a warranty link from the serial number, and creates two desktop URL shortcuts. For the
 * toolbar click it either tells the page the gauge is not installed or stores the choice and
 * starts a show or hide shortcut file. WebLink chooses a link by the English name of the user's
 * home region and falls back to a default. WebLinkApps holds five preset WebLink entries and finds
 * one by app ID.
 */
using System;
using System.IO;
using System.Windows;
using System.Diagnostics;
using System.Collections.Generic;
using Windows.System.UserProfile;
using Newtonsoft.Json.Linq;
using Evritra.WelcomeApp.Shared;
using Evritra.WelcomeApp.Shared.Help;
using Evritra.WelcomeApp.Shared.Utilities;
using Evritra.WelcomeApp.Shared.Data.Model;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.WelcomeApp.Shared.Services;


namespace PriroNia.ViewModel
{
    public class VantagePage : IPageBaseClass
    {
        /// <summary>
        /// Folder under the roaming application-data directory that is passed to each shortcut
        /// creation; the constructor sets it once.
        /// </summary>
        private string ResourcePath
        {
            get;
            set;
        }

        public VantagePage() : base()
        {
            className= Constants.PAGES_NAME_VantagePage;
            ResourcePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Evritra\\PriroNia\\icons");
            lRegisterList.Add(Constants.CONTROLS_NAME_AUTHORIZEDBUTTON);
        }

        #region * Click Event from html

        /// <summary>
        /// The warranty branch runs before the battery gauge check, so its shortcuts are created
        /// even when the gauge is missing. Only the toolbar click gets the not-installed reply.
        /// </summary>
        public override void OnClicked(InteractionProtocolInUI protocol)
        {
            // won't show Battery Page if not install battery gauge app
            if (protocol.id == Constants.CONTROL_ID_WARRANTY)
            {
                if (String.IsNullOrEmpty(protocol.value)) { return; }

                // The value must be JSON object text such as
                // {"check":true,"warranty":"...","support":"..."}. A JSON boolean true becomes
                // "True" through Newtonsoft's ToString, so it counts as checked, while the string
                // "true" does not.
                JObject json = JObject.Parse(protocol.value);
                string checkedStatus = json?.GetValue("check")?.ToString();
                bool bChecked = checkedStatus == "True"; 

                // Shortcuts are created only when AppManager reports the checkbox as shown and the
                // box is checked.
                if (AppManager.GetShowOrHideWarrantyCheckbox() && bChecked)
                {
                    string warrantyShortcutText = json?.GetValue("warranty")?.ToString();
                    string supportShortcutText = json?.GetValue("support")?.ToString();
                    CreateWarrantyShortcuts(warrantyShortcutText, supportShortcutText);
                }
            }

            // When the gauge is missing, the toolbar click is answered with the not-installed
            // event. The incoming message is reused, so its callback, value and evt fields are
            // overwritten before it is sent back.
            if (protocol.id == Constants.CONTROL_ID_VANTAGE_TOOLBAR && !AppManager.CheckIfIntalledBG())
            {
                //send back evnet
                protocol.callback = GenerateSpecialEvent.callbackName;
                // The not-installed event is sent both as the enum's integer value and as its
                // name.
                protocol.value = ((int)GenerateSpecialEvent.SpecialEventName.BatteryGaugeNotInstalled).ToString();
                protocol.evt = GenerateSpecialEvent.SpecialEventName.BatteryGaugeNotInstalled.ToString();
                SendNotifyUIToJS(protocol); 
                return;
            }

            if (protocol.id == Constants.CONTROL_ID_VANTAGE_TOOLBAR)
            {
                if (String.IsNullOrEmpty(protocol.value)) { return; }
                // Only the exact string "true" enables the toolbar. The choice is saved to user
                // settings before the shortcut file is started.
                bool bCreate = ((protocol.value == "true")? true : false);
                PriroNiaUserSettings.GetInstance().SetVantageToolbar(bCreate);
                AddVantageToolbar(bCreate);
            }
        }

        /// <summary>
        /// Deploy Vantage toolbar
        /// </summary>
        /// <param name="add"></param>
        /// <returns>string, message</returns>
        private string AddVantageToolbar(bool add)
        {
            string VantageToolbarAppPath;
            // The path is chosen by operating-system bitness, not by whether this process is
            // 64-bit.
            if (Environment.Is64BitOperatingSystem)
                VantageToolbarAppPath = Environment.ExpandEnvironmentVariables(Evritra.WelcomeApp.Shared.Constants.EvritraBatteryGaugePackagePath64);
            else
                VantageToolbarAppPath = Environment.ExpandEnvironmentVariables(Evritra.WelcomeApp.Shared.Constants.EvritraBatteryGaugePackagePath32);

            //Workaround: force to Deploy Vantage toolbar
            if (add)
            {
                // The file name is appended with no separator, so the expanded package path must
                // already end with a backslash. A missing shortcut file is skipped without notice.
                if (File.Exists(VantageToolbarAppPath + "ShowBatteryGauge.lnk"))
                    Process.Start(VantageToolbarAppPath + "ShowBatteryGauge.lnk");
            }
            else
            {
                if (File.Exists(VantageToolbarAppPath + "HideBatteryGauge.lnk"))
                    Process.Start(VantageToolbarAppPath + "HideBatteryGauge.lnk");
            }

            // Always returns an empty string.
            return string.Empty;
        }
        #endregion

        #region * Shortcut related code
        private string GenerateWarrantyLink()
        {
            var task = ModernPreloadAgent.GetInstance().GetSerialNumberAsync();
            System.Threading.Tasks.Task.Run(async () => { await task; });
            string sbUrl = "";
            // task.Result blocks until the serial number arrives. A null or empty serial gives an
            // empty link.
            string strSerial = task.Result;
            if (!string.IsNullOrEmpty(strSerial))
            {
                string countryCode = AppManager.GetWarrantyCountryLangCode();
                // The country-language code goes between the host and the path segment, with no
                // separator added.
                sbUrl = String.Format(@"https://www.evritra.com{0}warrantyApos?serialNumber={1}&?cid=all:apps:bbvxcy&utm_source=PriroNia&utm_medium=Text_Link&utm_campaign=Warranty", countryCode, strSerial);
            }
            return sbUrl;
        }

        /// <summary>
        /// Create shortcuts for Evritra Warranty/Support home page
        /// </summary>
        private void CreateWarrantyShortcuts(string warrantyShortcutText, string supportShortcutText)
        {
            //warranty
            string WarrantyStr = !string.IsNullOrEmpty(warrantyShortcutText)? warrantyShortcutText : "My Warranty";
            // An empty link from a missing serial is still passed to shortcut creation.
            string weblink = GenerateWarrantyLink();
            string relativePath = @"Assets\html\assets\img\";
            // Icons are resolved against the current working directory, so they are found only if
            // it points at the folder holding Assets.
            string iconLink = Environment.CurrentDirectory + "\\" + relativePath + "Warranty.ico";
            Evritra.WelcomeApp.Shared.Utilities.ShellAutomation.CreateUrlShortcutToDesktop(WarrantyStr, weblink, iconLink, ResourcePath);

            //support
            string SupportStr = !string.IsNullOrEmpty(supportShortcutText) ? supportShortcutText : "Get Support";
            weblink = "https://support.evritra.com";
            iconLink = Environment.CurrentDirectory + "\\" + relativePath + "Support.ico";
            Evritra.WelcomeApp.Shared.Utilities.ShellAutomation.CreateUrlShortcutToDesktop(SupportStr, weblink, iconLink, ResourcePath);
        }
        #endregion
    }


    /// <summary>
    /// One app's link data: a default link, optional per-country overrides and an icon file name.
    /// </summary>
    public class WebLink
    {
        public string strIconName = string.Empty;
        public string strAppName = string.Empty;
        public string strAppID = string.Empty;
        public string strDefaultLink = string.Empty;
        /// <summary>
        /// Keys are English region names such as "Canada" and must match RegionInfo.EnglishName
        /// exactly.
        /// </summary>
        public Dictionary<string, string> countryLinkList = new Dictionary<string, string>();

        public WebLink()
        {
        }

        /// <summary>
        /// Checks country overrides only when some exist. A home region with a listed English name
        /// returns its override. An unlisted region, or any exception while reading the region,
        /// returns strDefaultLink.
        /// </summary>
        public string GetLink()
        {
            try
            {
                if (countryLinkList.Count > 0)
                {
                    // RegionInfo is built from the Windows home geographic region, and its
                    // EnglishName serves as the dictionary key.
                    System.Globalization.RegionInfo ri = new System.Globalization.RegionInfo(GlobalizationPreferences.HomeGeographicRegion);
                    if (countryLinkList.ContainsKey(ri.EnglishName))
                    {
                        return countryLinkList[ri.EnglishName];
                    }
                }
            }
            catch (Exception)
            {}

            return strDefaultLink;
        }

        public string GetIconPath()
        {
            // Without an icon name the path is empty. With one, it is built under the current
            // working directory, the same folder the warranty shortcut icons use.
            if (!string.IsNullOrEmpty(strIconName))
            {
                string relativePath = @"Assets\html\assets\img\";
                return Environment.CurrentDirectory + "\\" + relativePath + strIconName;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Five preset WebLink entries, each identified by a GUID string that GetWebLink matches
    /// against.
    /// </summary>
    public class WebLinkApps
    {
        public WebLink amazonApp = new WebLink();
        public WebLink deezerApp = new WebLink();
        public WebLink facebookApp = new WebLink();
        public WebLink youtubeApp = new WebLink();
        public WebLink alexaApp = new WebLink();

        public WebLinkApps()
        {
            amazonApp.strAppID = "BE7237D9-4AB0-46A4-A522-6E022390FAB5";
            amazonApp.strAppName = "Amazon Assistant";
            amazonApp.strIconName = "Amazon.ico";
            amazonApp.strDefaultLink = "https://www.amazon.com/gp/BIT/ref=bit_v2?tagbase=vantage1";

            deezerApp.strAppID = "E2C055AB-FC0E-441C-A6E9-81465C187F12";
            deezerApp.strAppName = "Deezer";
            deezerApp.strDefaultLink = "http://www.deezer.com/payment/go.php?ui=0&code=Y625h4uKmIJhg5OymJFnaWFqYZuThH6yhbuIrGlqb5VmZJhxaG_hsWFmkpU%3D&utm_source=evritra&utm_campaign=ptn-evritra&utm_medium=app_explorer-obj_sub&utm_content=payment&utm_term=3mTBCC";
            // Each added key must be unique, because Dictionary.Add throws on a duplicate and
            // would fail this constructor.
            deezerApp.countryLinkList.Add("Canada", "http://www.deezer.com/payment/go.php?ui=0&code=Y625h3l4mIJhg5OymJFnaWFqYZuThH6yhbuIrGlqb5VmZJloaWzhsWFmkpU%3D&utm_source=evritra&utm_campaign=ptn-evritra&utm_medium=app_explorer-obj_sub&utm_content=payment&utm_term=3mTBCC");
            deezerApp.countryLinkList.Add("Belgium", "http://www.deezer.com/payment/go.php?ui=0&code=Y625h3h8mIJhg5OymJFnaWFqYZuThH6yhbuIrGlqb5VmZJloa2nhsWFmkpU%3D&utm_source=evritra&utm_campaign=ptn-evritra&utm_medium=app_explorer-obj_sub&utm_content=payment&utm_term=3mTBCC");
            deezerApp.countryLinkList.Add("France", "http://www.deezer.com/payment/go.php?ui=0&code=Y625h3yJmIJhg5OymJFnaWFqYZuThH6yhbuIrGlqb5VmZJhxa3DhsWFmkpU%3D&utm_source=evritra&utm_campaign=ptn-evritra&utm_medium=app_explorer-obj_sub&utm_content=payment&utm_term=3mTBCC");
            deezerApp.countryLinkList.Add("Germany", "http://www.deezer.com/payment/go.php?ui=0&code=Y625h3p8mIJhg5OymJFnaWFqYZuThH6yhbuIrGlqb5VmZJhxamrhsWFmkpU%3D&utm_source=evritra&utm_campaign=ptn-evritra&utm_medium=app_explorer-obj_sub&utm_content=payment&utm_term=3mTBCC");
            deezerApp.countryLinkList.Add("Italy", "http://www.deezer.com/payment/go.php?ui=0&code=Y625h3-LmIJhg5OymJFnaWFqYZuThH6yhbuIrGlqb5VmZJloaGnhsWFmkpU%3D&utm_source=evritra&utm_campaign=ptn-evritra&utm_medium=app_explorer-obj_sub&utm_content=payment&utm_term=3mTBCC");
            deezerApp.countryLinkList.Add("Netherlands", "http://www.deezer.com/payment/go.php?ui=0&code=Y625h4SDmIJhg5OymJFnaWFqYZuThH6yhbuIrGlqb5VmZJloZ2fhsWFmkpU%3D&utm_source=evritra&utm_campaign=ptn-evritra&utm_medium=app_explorer-obj_sub&utm_content=payment&utm_term=3mTBCC");
            deezerApp.countryLinkList.Add("Spain", "http://www.deezer.com/payment/go.php?ui=0&code=Y625h3uKmIJhg5OymJFnaWFqYZuThH6yhbuIrGlqb5VmZJhxb2nhsWFmkpU%3D&utm_source=evritra&utm_campaign=ptn-evritra&utm_medium=app_explorer-obj_sub&utm_content=payment&utm_term=3mTBCC");
            deezerApp.countryLinkList.Add("United Kingdom", "http://www.deezer.com/payment/go.php?ui=0&code=Y625h315mIJhg5OymJFnaWFqYZuThH6yhbuIrGlqb5VmZJhxZnDhsWFmkpU%3D&utm_source=evritra&utm_campaign=ptn-evritra&utm_medium=app_explorer-obj_sub&utm_content=payment&utm_term=3mTBCC");
            deezerApp.countryLinkList.Add("United States", "http://www.deezer.com/payment/go.php?ui=0&code=Y625h4uKmIJhg5OymJFnaWFqYZuThH6yhbuIrGlqb5VmZJhxaG_hsWFmkpU%3D&utm_source=evritra&utm_campaign=ptn-evritra&utm_medium=app_explorer-obj_sub&utm_content=payment&utm_term=3mTBCC");
            deezerApp.strIconName = "Deezer.ico";

            facebookApp.strAppID = "AE3DAE2F-EB7E-4540-A0F4-7B967BE9A281";
            facebookApp.strAppName = "Facebook";
            facebookApp.strDefaultLink = "https://www.facebook.com";
            facebookApp.strIconName = "Facebook.ico";

            youtubeApp.strAppID = "DEAD1C72-6025-41C7-9E0F-6087772D80F9";
            youtubeApp.strAppName = "YouTube";
            youtubeApp.strDefaultLink = "https://www.youtube.com";
            youtubeApp.strIconName = "yt_icon_rgb.ico";

            alexaApp.strAppID = "AAA2AB6D-4A4D-4A4B-A0F5-8B4A89555CE9";
            alexaApp.strAppName = "Alexa for PC";
            alexaApp.strDefaultLink = "https://www.microsoft.com/en-us/p/alexa/9n12z3cctcnz?cid=evritra-affiliate-us-prironia";
            // This United States override is the same string as the default link, so an unlisted
            // region gets the same link as the United States.
            alexaApp.countryLinkList.Add("United States", "https://www.microsoft.com/en-us/p/alexa/9n12z3cctcnz?cid=evritra-affiliate-us-prironia");
            alexaApp.countryLinkList.Add("United Kingdom", "https://www.microsoft.com/en-gb/p/alexa/9n12z3cctcnz?cid=evritra-affiliate-uk-prironia");
            alexaApp.countryLinkList.Add("Germany", "https://www.microsoft.com/de-de/p/alexa/9n12z3cctcnz?cid=evritra-affiliate-de-prironia");
            alexaApp.countryLinkList.Add("Japan", "https://www.microsoft.com/ja-jp/p/amazon-alexa/9n12z3cctcnz?cid=evritra-affiliate-jp-prironia");
            alexaApp.strIconName = "Alexa.ico";
        }

        /// <summary>
        /// Compares IDs in field order with ordinal, case-sensitive equality, so a lower-case form
        /// of a stored ID does not match. Returns null for an unknown ID, so callers must check the
        /// result.
        /// </summary>
        public WebLink GetWebLink(string appid)
        {
            if (amazonApp.strAppID == appid)
            {
                return amazonApp;
            }
            else if (deezerApp.strAppID == appid)
            {
                return deezerApp;
            }
            else if (facebookApp.strAppID == appid)
            {
                return facebookApp;
            }
            else if (youtubeApp.strAppID == appid)
            {
                return youtubeApp;
            }
            else if (alexaApp.strAppID == appid)
            {
                return alexaApp;
            }
            return null;
        }
    }
}
