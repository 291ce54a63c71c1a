/*
 * Answers requests from the web page's JavaScript, chosen by the protocol's name, and replies with
 * strings. Most lookups return their result straight away. GetModelName and
 * GetSubscriptionFileContent instead push their result back through
 * MainPage.GetInstance().SendNotifyUIToJS, using the callback named in the protocol, and the
 * dispatcher returns an empty string for them. Boolean answers mostly come from bool.ToString(),
 * so they read "True" or "False". A few branches return the literals "true" or "false" instead.
 */
using PriroNia.ViewModel;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web.Script.Serialization;
using Evritra.WelcomeApp.Shared.Help;
using Evritra.WelcomeApp.Shared.Model.Subscription;
using Evritra.WelcomeApp.Shared.Services;
using Evritra.WelcomeApp.Shared.Utilities;
using Evritra.Modern.Utilities.Services.Wrappers.Network;
using Evritra.WelcomeApp.Shared.Services.SSO;

namespace PriroNia.Model
{
    /// <summary>
    /// Handles the "get" family of requests from the page. Members of the dynamic protocol are
    /// resolved at runtime, so its shape is only checked when each member is read.
    /// </summary>
    public class GetFunctionProvider : IFunctionProviderBase
    {
        public GetFunctionProvider()
            : base()
        {
            // Sets the class name that the base type keeps in mClassName.
            mClassName = Constants.GET_FUNCTION_PROVIDER_CLASS_NAME;
        }

        /// <summary>
        /// The first two names are checked with separate ifs, and the rest form one else-if chain.
        /// Any name or sub-case that no branch answers falls through to the empty string at the
        /// end.
        /// </summary>
        public override string CallCSharpFromJs(dynamic protocol)
        {
            if (protocol.name == Constants.METHOD_NAME_GETMODELNAME)
            {
                // GetModelName is async void, so it returns at its first await. The page gets the
                // model name later through its callback, not through this return value.
                GetModelName(protocol);
                return string.Empty;
            }
            if (protocol.name == Constants.METHOD_NAME_GETCURRENTPAGE)
            {
                return GetCurrentPage();
            }
            if (protocol.name == Constants.METHOD_NAME_GETXML)
            {
                // The file name is read from parameters.paramLogic.value and lower-cased before
                // the comparison. "Subscription.XML" matches, and any other name gets an empty
                // reply.
                dynamic fileName = protocol.parameters.paramLogic.value;
                if (fileName != null)
                {
                    fileName = fileName.ToLower();
                    if (fileName.CompareTo("subscription.xml") == 0)
                    {
                        // This call blocks for up to 60 seconds while the subscription is fetched.
                        // It then sends the JSON through the callback, so the return value here is
                        // still empty.
                        GetSubscriptionFileContent(protocol);
                    }
                }
            }
            else if (protocol.name == Constants.METHOD_NAME_GETJSON)
            {
                // Unlike the XML branch, this name is read from protocol.value itself. Only
                // "en.json" is accepted, yet the reply holds the current language's file, which is
                // English only as a fallback.
                dynamic fileName = protocol.value;
                if (fileName != null)
                {
                    fileName = fileName.ToLower();
                    if (fileName.CompareTo("en.json") == 0)
                    {
                        return GetLanguageFileContent();
                    }
                }
            }
            else if (protocol.name == Constants.METHOD_NAME_GETCONTROLOPTIONS)
            {
                dynamic page = protocol.parameters.paramUI.page;
                dynamic controId = protocol.parameters.paramUI.id;
                dynamic value = protocol.parameters.paramUI.value;
                // Each control id is compared in turn, and the first match decides the reply. An
                // id that matches none of them falls through to the empty string.
                if (controId == Constants.CONTROL_ID_METRICOPT)
                {
                    bool metricOptin = AppMetricsManager.GetMetricsOptinStatus();
                    return metricOptin.ToString();
                }
                if (controId == Constants.CONTROL_ID_DROPBOXAGREETERM)
                {
                    bool metricDefault = AppMetricsManager.IsDefaultPrivacyEnabled();
                    return metricDefault.ToString();
                }

                if (controId == Constants.CONTROL_ID_VANTAGE_TOOLBAR
                    || controId == Constants.CONTROL_ID_WELCOME_VANTAGETOOLBAR)
                {
                    var isInToolbar = PriroNiaUserSettings.GetInstance().GetVantageToolbar();
                    return isInToolbar.ToString();
                }

                // The warranty controls always answer "true" in lowercase, unlike the capitalised
                // bool.ToString() answers around them.
                if (controId == Constants.CONTROL_ID_WARRANTY
                    || controId == Constants.CONTROL_ID_WELCOME_VANTAGEWARRANTY)
                {
                    return "true";
                }

                if (controId == Constants.CONTROL_ID_MIGRATIONSHORTCUT)
                {
                    // Gives the same default-privacy value as the Dropbox agree-term control.
                    bool originalValue = AppMetricsManager.IsDefaultPrivacyEnabled();
                    return originalValue.ToString();
                }

                if (controId == Constants.CONTROL_ID_NETWORKDISCONNECT)
                {
                    // Online means the NetworkAgent reports Internet connectivity. Failing that,
                    // the Windows internet connection profile must exist and report
                    // InternetAccess. A null profile counts as offline.
                    bool isOnLine = false;
                    NetworkAgent netAgent = new NetworkAgent();
                    if (Evritra.Modern.Utilities.Services.Wrappers.Network.NetworkConnectivity.Internet == netAgent.GetNetworkConnectivity())
                    {
                        isOnLine = true;
                    }
                    else
                    {
                        Windows.Networking.Connectivity.ConnectionProfile connections = Windows.Networking.Connectivity.NetworkInformation.GetInternetConnectionProfile();
                        if (null != connections
                            && Windows.Networking.Connectivity.NetworkConnectivityLevel.InternetAccess == connections.GetNetworkConnectivityLevel())
                        {
                            isOnLine = true;
                        }
                    }

                    if (!isOnLine)
                    {
                        return "false";
                    }

                    return "true";
                }
                if (controId == Constants.CONTROL_ID_ONLYRUNONLENOVODEVICE)
                {
                    return AppManager.CheckIsEvritraMachine().ToString();
                }
            }
            else if (protocol.name == Constants.METHOD_NAME_GETCONTROVALUE)
            {
                // Both page and value must be non-null, and only the Dropbox page is answered. The
                // value is passed on to GetAppKeyAndSecret, and other pages get an empty reply.
                dynamic page = protocol.parameters.paramUI.page;
                dynamic value = protocol.parameters.paramUI.value;
                if (page != null && value != null)
                {
                    if (page == Constants.PAGES_NAME_DropBoxPage)
                    {
                        return DropboxAuthManager.Instance.GetAppKeyAndSecret(value);
                    }
                }
            }
            else if (protocol.name == Constants.METHOD_NAME_GETADPOLICYVALUES)
            {
                return GetADPolicyValues();
            }
            else if (protocol.name == Constants.METHOD_NAME_GETDROPBOXINSTALLSTATUS)
            {
                return GetDropboxInstallStatus();
            }
            else if (protocol.name == Constants.METHOD_NAME_GETSHOWORHIDEWARRANTYCHECKBOX)
            {
                return GetShowOrHideWarrantyCheckbox();
            }
            else if (protocol.name == Constants.METHOD_NAME_GETCOMPANIONVERSION)
            {
                return GetCompanionVersion();
            }

            return string.Empty;
        }

        #region private methods

        /// <summary>
        /// Returns true when the value exists under the key in Registry.HCUR; its content is not
        /// read. A missing value or any exception during the read gives false, and both cases are
        /// logged.
        /// </summary>
        public bool RegGetDontCreateLMAShortcut()
        {
            try
            {
                string strKeyPath = "SOFTWARE\\Evritra\\EvritraFirstRunExperience";
                //checks if the value exist already
                if (null == Registry.HCUR.Get(strKeyPath, "DontCreateLMAShortcut"))
                {
                    Evritra.Modern.Utilities.Services.Logging.Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, "can not get the value of 'DontCreateLMAShortcut'.");
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Evritra.Modern.Utilities.Services.Logging.Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Error, "Cannot get registry value 'DontCreateLMAShortcut'." + ex.Message);
            }

            return false;
        }

        /// <summary>The method to get the model name.</summary>
        /// <param name="protocolLogic">The protocol.</param>
        private async void GetModelName(dynamic protocolLogic)
        {
            // Cancels the machine-information query after 5 seconds. A cancellation or any other
            // failure is logged here, and no callback is sent to the page.
            try
            {
                using (CancellationTokenSource source = new CancellationTokenSource(5000))
                {
                    // Every exception, including cancellation, is caught in this method, so
                    // nothing escapes from the async void call.
                    var info = await Evritra.WelcomeApp.Shared.Services.MachineInformationManager.GetInstance().GetMachineInformationAsync(source.Token);

                    InteractionProtocolInUI protocolUI = new InteractionProtocolInUI();
                    // The callback is read from paramUI here, while the subscription reply reads
                    // it from paramLogic.
                    protocolUI.value = info.Family;
                    protocolUI.callback = protocolLogic.parameters.paramUI.callback;
                    MainPage.GetInstance().SendNotifyUIToJS(protocolUI);
                }
            }
            catch (Exception ex)
            {
                Evritra.Modern.Utilities.Services.Logging.Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Error, "Cannot get the model name." + ex.Message);
            }
        }

        /// <summary>The method to get the current page name.</summary>
        /// <returns>The current page name</returns>
        private string GetCurrentPage()
        {
            return MainPage.GetInstance().GetCurrentPage();
        }

        /// <summary>The method to get the displayed language.</summary>
        /// <returns>The displayed language.</returns>
        private string GetLanguageFileContent()
        {
            string currentLanguageFileContent = string.Empty;
            // CodeBase is a URI string, not a plain path. For that reason the built path is turned
            // back into a Uri for the existence check, and it is read through WebClient by its
            // AbsoluteUri.
            string applicationFolderPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
            // For example, if the current language name is "fr", the file is
            // Assets\html\json\fr.json beside the assembly. If that file is absent, en.json is
            // used instead.
            string currentLanguageFilePath = applicationFolderPath + "\\Assets\\html\\json\\" + LanguageAndRegion.GetCurrentLangName(null) + ".json";
            if (!System.IO.File.Exists(new Uri(currentLanguageFilePath).LocalPath))
            {
                currentLanguageFilePath = applicationFolderPath + "\\Assets\\html\\json\\en.json";
            }

            Uri uri = new Uri(currentLanguageFilePath);
            using (System.Net.WebClient client = new System.Net.WebClient())
            {
                // If en.json is missing too, this read throws, and nothing in this method catches
                // it.
                using (System.IO.Stream stream = client.OpenRead(uri.AbsoluteUri))
                using (System.IO.StreamReader sr = new System.IO.StreamReader(stream))
                {
                    currentLanguageFileContent = sr.ReadToEnd();
                }
            }

            return currentLanguageFileContent;
        }

        /// <summary>Gets the subscription file and send it to the web page.</summary>
        /// <param name="protocolLogic">The protocol object.</param>
        private void GetSubscriptionFileContent(dynamic protocolLogic)
        {
            PriroNiaSubscription subscription = null;
            // The token cancels the subscription request after 60 seconds.
            using (CancellationTokenSource cts = new CancellationTokenSource(60000))
            {
                NetworkAgent networkAgent = new NetworkAgent();
                var subscriptionAgent = SubscriptionManager.GetInstance(networkAgent);
                // Task.Run runs the async call on the thread pool, so awaiting .Result does not
                // wait on the caller's synchronization context. A failure surfaces here as an
                // AggregateException; it is logged and the subscription stays null.
                try
                {
                    subscription = System.Threading.Tasks.Task.Run(async () =>
                    {
                        return await subscriptionAgent.GetSubscriptionAsync(cts.Token);
                    }).Result;
                }
                catch (AggregateException ex)
                {
                    Evritra.Modern.Utilities.Services.Logging.Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Error, "Cannot get the subscription." + ex.Message);
                }
                // When the fetch failed, subscription is still null here. The page still receives
                // its callback, with the serialised null as the value.
                string subscriptionJson = new JavaScriptSerializer().Serialize(subscription);
                InteractionProtocolInUI protocolUI = new InteractionProtocolInUI();
                // The callback comes from paramLogic, the same object the dispatcher read the file
                // name from.
                protocolUI.callback = protocolLogic.parameters.paramLogic.callback;
                protocolUI.value = subscriptionJson;
                MainPage.GetInstance().SendNotifyUIToJS(protocolUI);
            }
        }

        /// <summary>Gets the web page name and enable/disable value collection from registy item.</summary>
        /// <returns>The collection from registry including web app name and enable/disable value.</returns>
        private string GetADPolicyValues()
        {
            // Builds one entry for each PageName value, in enum order. The policy's integer is
            // stored as a string, so an entry serialises like {"PageName":"<name>","Value":"1"}.
            List<ADPolicy> adPolicyList = new List<ADPolicy>();
            foreach (PageName pageName in Enum.GetValues(typeof(PageName)))
            {
                int enable = PriroNiaHelp.GetPageEnableValueFromADPolicy(pageName.ToString());
                ADPolicy adPolicy = new ADPolicy();
                adPolicy.PageName = pageName.ToString();
                adPolicy.Value = enable.ToString();
                adPolicyList.Add(adPolicy);
            }


            return new JavaScriptSerializer().Serialize(adPolicyList);
        }

        /// <summary>Gets the dropbox install status and send it back to web site.</summary>
        /// <returns>the dropbox install status.</returns>
        private string GetDropboxInstallStatus()
        {
            // The install status enum is cast to its integer value before it is converted to a
            // string. A member whose value is 2 is therefore sent as "2", not by its name.
            return ((int)Evritra.DropboxAPI.DropboxAgent.Instance.GetDropboxInstallStatus()).ToString();
        }

        /// <summary>Gets people choice from machine information query.</summary>
        /// <returns>Warranty page show or hide</returns>
        private string GetShowOrHideWarrantyCheckbox()
        {
            // Answers with the flag's bool.ToString() text, "True" or "False".
            return AppManager.GetShowOrHideWarrantyCheckbox().ToString();
        }

        /// <summary>Gets Companion Version from machine information query.</summary>
        /// <returns>Companion Version</returns>
        private string GetCompanionVersion()
        {
            // Returns the version string from AppMetricsManager as it stands.
            return AppMetricsManager.GetCompanionVersion();
        }
        #endregion

        /// <summary>Used for AD policy class.</summary>
        public class ADPolicy
        {
            /// <summary>
            /// JavaScriptSerializer writes the public properties, so these property names become
            /// the JSON keys the page reads.
            /// </summary>
            public string PageName { get; set; }

            public string Value { get; set; }

            /// <summary>
            /// An explicit parameterless constructor, so serializers that need one can create the
            /// type.
            /// </summary>
            public ADPolicy()
            {
            }
        }
    }
}
