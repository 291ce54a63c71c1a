/*
 * Holds the string vocabulary shared by the host and the page it shows: page names, control IDs,
 * operation and method names, provider class names, event names and registry names.
 * InteractionProtocolInLogic groups four strings that describe one request. Event names such as
 * USER_CLOSE_EVENT and NETWORK_CHANGE_EVENT are sent to the hosted page by MainForm, so the page
 * must use exactly the same strings. Most members are static fields rather than const, so their
 * values are read at run time.
 */
namespace PriroNia
{
    /// <summary>
    /// Plain data holder for one request. Every field starts as an empty string rather than null,
    /// so readers can compare or concatenate without null checks.
    /// </summary>
    public class InteractionProtocolInLogic
    {
        public string name = string.Empty;
        public string type = string.Empty;
        public string operation = string.Empty;
        public string parameters = string.Empty;
    }

    public class Constants
    {
        /// <summary>
        /// Program looks up a window with exactly this title to bring an already-running instance
        /// forward. The lookup only succeeds when a top-level window carries this value as its
        /// title.
        /// </summary>
        public static readonly string AppName = "PriroNia";
        /// <summary>
        /// Passed with the working directory and AppName to the shortcut check in Program. That
        /// check runs only when NewWindowsHelper.IsNewWindows is false.
        /// </summary>
        public static readonly string AppFileName = "PriroNia.exe";
        public const string UninstallParam = "/uninstall";
        /// <summary>
        /// The single {0} placeholder sits in the sn query parameter, and string.Format replaces
        /// it. The rest of the query is fixed, and any literal brace added to it would have to be
        /// doubled to survive formatting.
        /// </summary>
        public const string FormatWarrantyLink = "https://support.example/warrantylookup?sn={0}&upgrade&cid=all:apps:bbvxcy&utm_source=PriroNia&utm_medium=Text_Link&utm_campaign=Warranty";

        // define form title close/minimize/maximize/normal
        public const string CLOSE_WINDOW = "Close";
        public const string MINIMIZE_WINDOW = "Minimize";
        public const string MAXIMIZE_WINDOW = "Maximize";
        public const string NORMAL_WINDOW = "Normal";

        public static string EVENT_UINAME_TOJS_REGISTER = "Register";

        /// <summary>
        /// PAGES_NAME_STARTUPPAGE has the same value as AppName. Further down,
        /// PAGES_NAME_MigrationPage is "MigratePage" rather than its member name, so callers must
        /// use the constant and not a spelled-out name.
        /// </summary>
        public static string PAGES_NAME_STARTUPPAGE = "PriroNia";
        public static string PAGES_NAME_WELCOMEPAGE = "WelcomePage";
        public static string PAGES_NAME_PREMIUMCAREPAGE = "PremiumCarePage";
        public static string PAGES_NAME_ALLDONEPAGE = "AllDonePage";
        public static string PAGES_NAME_APPSFORYOUPAGE = "AppsForYouPage";
        public static string PAGES_NAME_DropBoxPage = "DropBoxPage";
        public static string PAGES_NAME_EvritraIDPage = "EvritraIDPage";
        public static string PAGES_NAME_MigrationPage = "MigratePage";
        public static string PAGES_NAME_VantagePage = "VantagePage";

        public static string CONTROLS_NAME_METRICSBUTTON = "MetricsButton";
        public static string CONTROLS_NAME_AUTHORIZEDBUTTON = "AuthorizedButton";
        public static string CONTROLS_NAME_NEXTBUTTON = "NextButton";
        public static string CONTROLS_NAME_PREVBUTTON = "PrevButton";

        /// <summary>
        /// The five operation names pair one-to-one with the five *_FUNCTION_PROVIDER_CLASS_NAME
        /// values below. For example, Get pairs with GetFunctionProvider and Do with
        /// DoFunctionProvider.
        /// </summary>
        public static string OPERATION_NAME_GET = "Get";
        public static string OPERATION_NAME_SET = "Set";
        public static string OPERATION_NAME_SEND = "Send";
        public static string OPERATION_NAME_DOWNLOAD = "Download";
        public static string OPERATION_NAME_DO = "Do";

        /// <summary>
        /// Method names travel as strings, and several values differ from their member names. For
        /// example, METHOD_NAME_LIDSIGNPAGE is "LIDSignIn" and METHOD_NAME_GETCONTROVALUE is
        /// "GetControlValue".
        /// </summary>
        public static string METHOD_NAME_GETMODELNAME = "GetModelName";
        public static string METHOD_NAME_GETCURRENTPAGE = "GetCurrentPage";
        public static string METHOD_NAME_SETCURRENTPAGE = "SetCurrentPage";
        public static string METHOD_NAME_GETXML = "GetXML";
        public static string METHOD_NAME_GETJSON = "GetJson";
        public static string METHOD_NAME_NAVIGATE = "Navigate";
        public static string METHOD_NAME_ADDVANTAGETOOLBAR = "AddVantageToolbar";
        public static string METHOD_NAME_LIDSIGNPAGE = "LIDSignIn";
        public static string METHOD_NAME_DOASYNC = "DoAsync";
        public static string METHOD_NAME_SETMETRICOPTIONS = "SetMetricOptions";
        public static string METHOD_NAME_CLOSEAPP = "CloseApp";
        public static string METHOD_NAME_UninstallAPP = "UninstallApp";
        public static string METHOD_NAME_CANCELOPERATION = "CancelOperation";
        public static string METHOD_NAME_CREATEWEBLINKSHORTCUT = "CreateWebLinkShortcut";
        public static string METHOD_NAME_GETMETRICOPTIONS = "GetMetricOptions";
        /// <summary>
        /// The constant names say LENOVOID but the values say EvritraID; the value is what goes
        /// over the bridge.
        /// </summary>
        public static string METHOD_NAME_GETLENOVOIDSTATUS = "GetEvritraIDStatus";
        public static string METHOD_NAME_LENOVOIDSTATUS = "EvritraIDStatus";
        public static string METHOD_NAME_PREMIUMCARE_BUYNOW = "PremiumCareBuyNow";
        public static string METHOD_NAME_SETCONTROLOPTIONS = "SetControlOptions";
        public static string METHOD_NAME_GETCONTROLOPTIONS = "GetControlOptions";
        public static string METHOD_NAME_GETCONTROVALUE = "GetControlValue";
        public static string METHOD_NAME_GETADPOLICYVALUES = "GetADPolicyValues";
        public static string METHOD_NAME_GETDROPBOXINSTALLSTATUS = "GetDropBoxInstallStatus";
        public static string METHOD_NAME_GETSHOWORHIDEWARRANTYCHECKBOX = "GetShowOrHideWarrantyCheckbox";
        public static string METHOD_NAME_GETCOMPANIONVERSION = "GetCompanionVersion";

        public static string GET_FUNCTION_PROVIDER_CLASS_NAME = "GetFunctionProvider";
        public static string SET_FUNCTION_PROVIDER_CLASS_NAME = "SetFunctionProvider";
        public static string SEND_FUNCTION_PROVIDER_CLASS_NAME = "SendFunctionProvider";
        public static string DOWNLOAD_FUNCTION_PROVIDER_CLASS_NAME = "DownloadFunctionProvider";
        public static string DO_FUNCTION_PROVIDER_CLASS_NAME = "DoFunctionProvider";

        // resource type name
        public static string NAVIGATE_RESOURCE_TYPE_NAME_URI = "uri";
        public static string NAVIGATE_RESOURCE_TYPE_NAME_APP = "app";
        public static string NAVIGATE_RESOURCE_TYPE_NAME_HTML = "html";

        public static string CONTROL_ID_MIGRATIONSHORTCUT = "MigrationShortcut";
        public static string CONTROL_ID_METRICOPT = "MetricOpt";
        public static string CONTROL_ID_METRICSHOW = "MetricShow";
        public static string CONTROL_ID_DROPBOXAGREETERM = "DropboxAgreeTerm";
        public static string CONTROL_ID_VANTAGE_TOOLBAR = "VantageToolbar";
        public static string CONTROL_ID_WARRANTY = "Warranty";
        public static string CONTROL_ID_WELCOME_VANTAGETOOLBAR = "WelcomeVantageToolbar";
        public static string CONTROL_ID_WELCOME_VANTAGEWARRANTY = "WelcomeVantageWarranty";
        public static string CONTROL_ID_SEGMENT = "Segment";
        public static string CONTROL_ID_NETWORKDISCONNECT = "NetworkDisconnect";
        /// <summary>
        /// Same mismatch: the name says LENOVODEVICE and the value is "OnlyRunOnEvritraDevice".
        /// </summary>
        public static string CONTROL_ID_ONLYRUNONLENOVODEVICE = "OnlyRunOnEvritraDevice";
        public static string CONTROL_ID_BATTERYGAUGENOINSTALLED = "BatteryGaugeNotInstalled";
        public static string CONTROL_ID_SOFTWAREENTITLED = "SoftwareEntitled";
        public static string CONTROL_ID_MICROSOFTEDGE_SHOWN = "MicrosoftEdgeShown";

        /// <summary>
        /// MainForm sends this event with a bool that is true when the network is available.
        /// </summary>
        public static string NETWORK_CHANGE_EVENT = "NetworkChanged";
        /// <summary>
        /// Holds the same string, "BatteryGaugeNotInstalled", as
        /// CONTROL_ID_BATTERYGAUGENOINSTALLED. One is used as an event name and the other as a
        /// control ID.
        /// </summary>
        public static string BATTERY_GAUGE_NOT_INSTALL_EVENT = "BatteryGaugeNotInstalled";
        /// <summary>
        /// MainForm sends this with null data when a close is requested before ReadyToClose is set.
        /// The close itself is cancelled, and only this notification goes out.
        /// </summary>
        public static string USER_CLOSE_EVENT = "CloseWindow";

        /// <summary>
        /// The verbatim string keeps the backslashes literal, so this holds a key path. SEGMENT_REG
        /// and OPEN_MICROSOFTEDGE_REG below carry no path at all.
        /// </summary>
        public static string VANTAGE_SERVICE_REG = @"SOFTWARE\Evritra\VantageService";
        public static string SEGMENT_REG = "PriroNiaSegment";
        public static string OPEN_MICROSOFTEDGE_REG = "OpenMicrosoftEdge";
        /// <summary>
        /// Differs from METHOD_NAME_LENOVOIDSTATUS only in the case of "Id". A case-sensitive
        /// comparison therefore treats the two as different strings.
        /// </summary>
        public static string EVRITRA_ID_STATUS_EVENT = "EvritraIdStatus";
    }
}
